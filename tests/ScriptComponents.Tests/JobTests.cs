/*
 * Drives Grasshopper script components end to end: each test places a component with script text
 * in a fresh GH_Document, sets its inputs by index, solves the document and reads outputs as text
 * or runtime error messages. Output 0 carries printed text and errors, output 1 the A result. The
 * tests cover the VB and C# components, removing and reinstating the out parameter through the
 * context menu, compile error formatting, the legacy CodeDom components, and the upgraders that
 * replace obsolete components with current ones.
 */
using System;
using System.Linq;
using Grasshopper.Kernel;
using ScriptComponents.Legacy;
using Xunit;

namespace ScriptComponents.Tests
{
  public class JobTests
  {
    [Fact]
    public void VbScriptRunsItsScriptOnTheInputs()
    {
      var document = new GH_Document();
      var component = Nodes.Place<Component_VBNET_Script>(document, "Print(\"sum\")\nA = CDbl(x) + CDbl(y)");
      Nodes.Set(component, 0, 3);
      Nodes.Set(component, 1, 4.5);

      document.NewSolution(false);

      // The inputs 3 and 4.5 sum to 7.5 on output 1, while the Print call's text appears on output
      // 0.
      Assert.Equal(new[] { "7.5" }, Nodes.Output(component, 1));
      Assert.Equal(new[] { "sum" }, Nodes.Output(component, 0));
    }

    [Fact]
    public void RemovingAndReinstatingOutKeepsTheOutputsComputed()
    {
      var document = new GH_Document();
      var component = Nodes.Place<Component_VBNET_Script>(document, "A = CDbl(x) + CDbl(y)");
      Nodes.Set(component, 0, 1);
      Nodes.Set(component, 1, 2);
      document.NewSolution(false);

      // Each toggle is a context menu click; removing out shifts the outputs, so the result is
      // read from the last output rather than a fixed index and must still be 1 + 2 = 3.
      foreach (var toggle in new[] { "Remove out", "Reinstate out" })
      {
        var menu = new System.Windows.Forms.ContextMenuStrip();
        component.AppendMenuItems(menu);
        menu.Items.OfType<System.Windows.Forms.ToolStripMenuItem>().Single(i => i.Text == toggle).PerformClick();

        Assert.Equal(new[] { "3" }, Nodes.Output(component, component.Params.Output.Count - 1));
      }
    }

    [Fact]
    public void AScriptErrorWithOutRemovedIsStillAnErrorMessage()
    {
      var document = new GH_Document();
      var component = Nodes.Place<Component_CSNET_Script>(document, "throw new InvalidOperationException(\"no value\");");
      var menu = new System.Windows.Forms.ContextMenuStrip();
      component.AppendMenuItems(menu);
      // No inputs are set here: the script throws before assigning A, and its message must still
      // reach the error list even though out is gone.
      menu.Items.OfType<System.Windows.Forms.ToolStripMenuItem>().Single(i => i.Text == "Remove out").PerformClick();

      document.NewSolution(false);

      Assert.Contains(component.RuntimeMessages(GH_RuntimeMessageLevel.Error), m => m.Contains("no value"));
    }

    [Fact]
    public void CSharpScriptRunsItsScriptOnTheInputs()
    {
      var document = new GH_Document();
      var component = Nodes.Place<Component_CSNET_Script>(document, "A = Convert.ToDouble(x) * Convert.ToDouble(y);");
      Nodes.Set(component, 0, 3);
      Nodes.Set(component, 1, 4.5);

      document.NewSolution(false);

      Assert.Equal(new[] { "13.5" }, Nodes.Output(component, 1));
    }

    [Fact]
    public void ACompileErrorIsListedWithItsIdMessageAndLine()
    {
      var document = new GH_Document();
      var component = Nodes.Place<Component_CSNET_Script>(document, "A = z;");

      document.NewSolution(false);

      var error = Assert.Single(component.RuntimeMessages(GH_RuntimeMessageLevel.Error));
      // The single error must match id, message and line as a whole string, and the same text must
      // also appear on output 0.
      Assert.Matches(@"^Error \(CS0103\): The name 'z' does not exist in the current context \(line \d+\)$", error);
      Assert.Equal(new[] { error }, Nodes.Output(component, 0));
    }

    [Theory]
    [InlineData(typeof(Component_VBNET_Script_OBSOLETE), "    A = CDbl(x) - CDbl(y)")]
    [InlineData(typeof(ComponentLegacyCsScript), "    A = System.Convert.ToDouble(x) - System.Convert.ToDouble(y);")]
    public void CodeDomComponentsCompileAndRunOnMono(Type type, string script)
    {
      var document = new GH_Document();
      // Place is generic, so the Type taken from the test data is bound through reflection; both
      // legacy scripts compute 10 - 4 = 6.
      var component = (GH_Component)typeof(Nodes).GetMethod(nameof(Nodes.Place)).MakeGenericMethod(type).Invoke(null, new object[] { document, script });
      Nodes.Set(component, 0, 10);
      Nodes.Set(component, 1, 4);

      document.NewSolution(false);

      Assert.Empty(component.RuntimeMessages(GH_RuntimeMessageLevel.Error));
      Assert.Equal(new[] { "6" }, Nodes.Output(component, 1));
    }

    [Theory]
    [InlineData(typeof(Component_VBNET_Script_OBSOLETE), typeof(Upgrader_VB), typeof(Component_VBNET_Script))]
    [InlineData(typeof(Component_CSNET_Script_OBSOLETE), typeof(Upgrader_CS), typeof(Component_CSNET_Script))]
    public void UpgradersSwapTheOldComponentForTheNewKeepingItsScript(Type oldType, Type upgraderType, Type newType)
    {
      var document = new GH_Document();
      var old = (GH_Component)typeof(Nodes).GetMethod(nameof(Nodes.Place)).MakeGenericMethod(oldType).Invoke(null, new object[] { document, "    A = 1" });
      var upgrader = (IGH_UpgradeObject)Activator.CreateInstance(upgraderType);

      // The upgrader swaps the old object out of the document: the result has the new type, the
      // GUIDs match the upgrader's declared pair, the script text is kept and only the new
      // component remains.
      var upgraded = (Component_AbstractScript_Roslyn)upgrader.Upgrade(old, document);

      Assert.IsType(newType, upgraded);
      Assert.Equal(old.ComponentGuid, upgrader.UpgradeFrom);
      Assert.Equal(upgraded.ComponentGuid, upgrader.UpgradeTo);
      Assert.Equal("    A = 1", upgraded.ScriptSource.ScriptCode);
      Assert.Same(upgraded, document.Objects.Single());
    }
  }
}
