/*
 * Opens script editors headlessly for script components and replaces a line of code in the editor
 * window. It then presses OK and checks that the component runs the new code, with 42 at output 1.
 * The static constructor initializes the headless platform before any window is made.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Grasshopper.Kernel;
using Xunit;

namespace ScriptComponents.Tests
{
  public class EditorTests
  {
    static EditorTests()
    {
      EtoHeadless.HeadlessPlatform.Initialize();
    }

    [Theory]
    [InlineData(typeof(Component_VBNET_Script), "A = 42")]
    [InlineData(typeof(Component_CSNET_Script), "A = 42;")]
    public async Task OkWritesTheEditedScriptBackToTheComponent(Type type, string script)
    {
      var document = new GH_Document();
      var component = (Component_AbstractScript_Roslyn)Activator.CreateInstance(type);
      document.AddObject(component, false);

      component.ShowScriptEditor();
      // The last editor window is taken as the one just opened.
      var window = Eto.Forms.Application.Instance.Windows.OfType<GH_EdScriptEditor>().Last();
      var blocks = await window.GetSourceCodeAsync();
      // For these components the script body is code block 1; the legacy component below keeps its
      // code in block 0.
      blocks.GetMutableCodeBlock(1).Lines[0] = script;
      window.SetSourceCode(blocks);
      window.OKButton.PerformClick();

      Assert.Equal(script, component.ScriptSource.ScriptCode);
      // Output 1 is read because output 0 holds the out parameter.
      Assert.Equal(new[] { "42" }, Nodes.Output(component, 1));
    }

    [Fact]
    public async Task TheLegacyEditorOpensWithTheCodeAndItsOkGivesTheEditedCodeBack()
    {
      var document = new GH_Document();
      // Place loads the code from an archive, so the editor should open showing exactly that line.
      var component = Nodes.Place<Component_VBNET_Script_OBSOLETE>(document, "    A = 1");

      component.DisplaySourceEditor();
      var window = Eto.Forms.Application.Instance.Windows.OfType<GH_EdScriptEditor>().Last();
      var blocks = await window.GetSourceCodeAsync();
      Assert.Equal(new[] { "    A = 1" }, blocks.GetMutableCodeBlock(0).Lines);
      blocks.GetMutableCodeBlock(0).Lines[0] = "    A = 42";
      window.SetSourceCode(blocks);
      window.OKButton.PerformClick();

      Assert.Equal(new[] { "42" }, Nodes.Output(component, 1));
    }
  }
}
