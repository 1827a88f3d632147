using System.Linq;
using Grasshopper.GUI.Script;
using Grasshopper.Kernel;
using Xunit;

namespace ScriptComponents.Tests
{
  public class EditorTests
  {
    static EditorTests()
    {
      Headless.Initialize();
    }

    [Fact]
    public async System.Threading.Tasks.Task OkWritesTheEditedScriptBackToTheComponent()
    {
      var document = new GH_Document();
      var component = new Component_VBNET_Script();
      document.AddObject(component, false);

      component.ShowScriptEditor();
      var window = Eto.Forms.Application.Instance.Windows.OfType<GH_EdScriptEditor>().Last();
      var blocks = await window.GetSourceCodeAsync();
      blocks.GetMutableCodeBlock(1).Lines[0] = "A = 42";
      window.SetSourceCode(blocks);
      window.OKButton.PerformClick();

      Assert.Equal("A = 42", component.ScriptSource.ScriptCode);
      Assert.Equal("42", component.Params.Output[1].VolatileData.get_Branch(new Grasshopper.Kernel.Data.GH_Path(0))[0].ToString());
    }
  }
}
