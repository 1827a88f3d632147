using Eto.Forms;
using Xunit;

namespace EtoHeadless.Tests
{
	public class HeadlessPlatformTests
	{
		[Fact]
		public void FormWithLayoutAndButtonIsMadeAndCommandRuns()
		{
			HeadlessPlatform.Initialize();

			var button = new Button { Text = "Run" };
			var layout = new TableLayout(new TableRow(button));
			var form = new Form { Title = "Headless", Content = layout };
			form.Show();

			Assert.Equal("Run", button.Text);
			Assert.Same(layout, form.Content);
			Assert.Contains(button, layout.Children);

			var ran = false;
			var command = new Command { MenuText = "Go" };
			command.Executed += (s, e) => ran = true;
			command.Execute();
			Assert.True(ran);
		}
	}
}
