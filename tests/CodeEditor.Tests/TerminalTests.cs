using System.Text;
using EtoHeadless;
using RhinoCodeEditor.Controls;
using Xunit;

namespace CodeEditor.Tests
{
  public class TerminalTests
  {
    // Output and error streams both write into the terminal; only the error stream reports
    // error text, and clearing empties it.
    [Fact]
    public void StreamsWriteIntoTerminal()
    {
      HeadlessPlatform.Initialize();
      var terminal = new Terminal();
      var errors = 0;
      terminal.ErrorTextAdded += t => errors++;

      using (var output = new TerminalStream(terminal, false))
      using (var error = new TerminalStream(terminal, false, true))
      {
        var a = Encoding.UTF8.GetBytes("out ");
        var b = Encoding.UTF8.GetBytes("err");
        output.Write(a, 0, a.Length);
        error.Write(b, 0, b.Length);
      }

      Assert.Equal("out err", terminal.Text);
      Assert.Equal(1, errors);
      terminal.ClearText();
      Assert.False(terminal.HasText);
    }
  }
}
