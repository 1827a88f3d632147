/*
 * Tests the C# Script component's script editor and its context menu, reaching the component's
 * non-public script context through reflection. Component places a component with the given
 * RunScript body, sets x to 6 and y to 7, and solves it. Click builds the component's context menu
 * and clicks an item by its text. Context and Editor then reach the script context and the editor
 * window it opened, so each test can change the script, apply a template or toggle a menu option
 * and check the outputs.
 */
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Grasshopper.Kernel;
using RhinoCodeEditor.Editor;
using RhinoCodePlatform.GH;
using RhinoCodePluginGH.Components;
using Xunit;

namespace PluginGH.Tests
{
  /// <summary>The C# Script component's script editor and context menu.</summary>
  public class EditorTests
  {
    // The editor opens beside the component on the node editor's canvas and follows its window, as the host has them; the
    // scripting plug-in starts script editing (the editor's theme).
    static EditorTests()
    {
      EtoHeadless.HeadlessPlatform.Initialize();
      RhinoCodePlatform.Rhino3D.Registrar.StartScriptEditing(true);
      // Because of ??=, an instance that has already been set is kept and only a missing one is
      // created.
      Grasshopper.Instances.ActiveCanvas ??= new Grasshopper.GUI.Canvas.GH_Canvas();
      Grasshopper.Instances.DocumentEditor ??= new Form();
    }

    static GH_Component Component(string body)
    {
      var component = (GH_Component)Nodes.Place(CSharpComponent.Create("C#", Nodes.CSharp(body)));
      Nodes.Set(component.Params.Input[0], 6);
      Nodes.Set(component.Params.Input[1], 7);
      Nodes.Solve(component);
      return component;
    }

    /// <summary>Clicks the item of the component's context menu that has the text.</summary>
    static void Click(GH_Component component, string text)
    {
      var menu = new ContextMenuStrip();
      component.AppendMenuItems(menu);
      // The '&' mnemonic markers are removed before comparing, and Single throws unless exactly
      // one item matches.
      menu.Items.OfType<ToolStripMenuItem>().Single(i => i.Text.Replace("&", "") == text).PerformClick();
    }

    /// <summary>
    /// Covers both public and non-public instance members for the reflection lookups below.
    /// </summary>
    const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

    /// <summary>
    /// The field is looked up on the closed generic base type that declares it, because reflecting
    /// over the derived type with these flags does not return a base class's private fields.
    /// </summary>
    static object Context(GH_Component component) =>
      typeof(BaseScriptComponent<RhinoCodePluginGH.Parameters.ScriptParam, RhinoCodePluginGH.Parameters.ScriptLibraryParam>).GetField("Context", flags).GetValue(component);

    /// <summary>The editor window the component's script context opened.</summary>
    static RCE Editor(GH_Component component)
    {
      var context = Context(component);
      // The ScriptEditor property is found on the context's runtime type, and its CodeEditor holds
      // the window in the private m_rce field.
      var editor = ((IScriptEditor)context.GetType().GetProperty("ScriptEditor", flags).GetValue(context)).CodeEditor;
      return (RCE)typeof(RhinoCodeEditor.CodeEditor).GetField("m_rce", flags).GetValue(editor);
    }

    [Fact]
    public void AScriptChangedAndSavedInTheEditorSolvesAgain()
    {
      var component = Component("a = (int)x + (int)y;");
      Click(component, "Open Script Editor");
      // The context has an editor only after Open Script Editor has been clicked, so this call
      // must come after the click.
      var rce = Editor(component);
      try
      {
        ((IScriptObject)component).TryGetCode(out var code);
        // Setting the text alone does not change the outputs; the editor's save command below is
        // what makes the component solve again.
        code.Text.Set(Nodes.CSharp("a = (int)x * (int)y;"));
        // The save command runs asynchronously and is given up to 60 seconds. The result of Wait
        // is ignored, so a timeout shows up as the assertion below failing.
        rce.ActiveCommands.Execute(rce.ActiveCommands.Find("editor.saveCode")).Wait(60000);

        // 6 * 7 = 42 on output 1, which is a; the old body would have given 13.
        Assert.Equal(new[] { "42" }, Nodes.Items(component.Params.Output[1], 0));
      }
      finally
      {
        // Closes the editor even when the assertion fails, so its window does not stay open into
        // later tests.
        rce.Close();
      }
    }

    [Fact]
    public void AnAppliedTemplateReplacesTheScriptKeepingItsRunScriptSignature()
    {
      var component = Component("a = (int)x + (int)y;");
      var context = Context(component);
      // ApplyTemplate is called by name through reflection with the CSScriptInstance template.
      context.GetType().GetMethod("ApplyTemplate").Invoke(context, new object[] { RhinoCodePlatform.Rhino3D.Languages.GH1.Grasshopper1Script.CSScriptInstance });
      Nodes.Solve(component);

      ((IScriptObject)component).TryGetCode(out var code);
      Assert.Contains("// Write your logic here", (string)code.Text);
      Assert.Contains("RunScript(object x, object y, ref object a)", (string)code.Text);
      // After the template no non-null item reaches a, which shows the old a = x + y body is gone.
      Assert.Empty(Nodes.Items(component.Params.Output[1], 0).Where(i => i != null));
    }

    [Theory]
    [InlineData(false, 2)]
    [InlineData(true, 1)]
    public void TheMenuTogglesTheOutputLinesGrafting(bool toggle, int items)
    {
      // The two Print calls make two output lines. Items are counted in branch {0} of output 0: 2
      // by default and 1 after the menu toggle.
      var component = Component("a = 1; Print(\"one\"); Print(\"two\");");
      if (toggle)
        Click(component, "Avoid Grafting Output Lines");
      Nodes.Solve(component);

      Assert.Equal(items, Nodes.Items(component.Params.Output[0], 0).Length);
    }

    [Fact]
    public void TheMenuTogglesTheOutParameter()
    {
      var component = Component("a = 1;");
      Click(component, "Standard Output/Error Parameter (\"out\")");

      // After the toggle only a is left among the outputs.
      Assert.Equal(new[] { "a" }, component.Params.Output.Select(p => p.NickName));
    }
  }
}
