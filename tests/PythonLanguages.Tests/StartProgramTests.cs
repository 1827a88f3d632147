/*
 * Drives the host's start program through its console. StartProgram starts the host once, Typed
 * feeds lines to the console as typed input and captures what is written, and Run captures a
 * code's printing. The tests answer the IronPython start question yes and no, run the Python 3
 * default script and examples against the active Rhino document, wire a Python file as a path into
 * a C# Script component's script input, and open a library input's menu. They share one xUnit
 * collection, so they run one after another, which the swapped console and the single host need.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Languages.IronPython2;
using RhinoCodePlatform.Rhino3D;
using RhinoCodePluginGH.Components;
using Xunit;

namespace PythonLanguages.Tests
{
  /// <summary>The start program, started once for the tests that go through it, and its command line.</summary>
  static class StartProgram
  {
    static StartProgram()
    {
      // The RhinoCode directory is set before the host starts, so its runtimes deploy into a fresh
      // temporary folder.
      RhinoCode.Directory = Path.Combine(Path.GetTempPath(), "rhinocode-" + Guid.NewGuid().ToString("N"));
      Host.Program.Start();
    }

    /// <summary>
    /// Calling this triggers the static constructor, which starts the host once per process.
    /// </summary>
    public static void Start() { }

    /// <summary>Runs the action with the lines typed on the command line; returns what was written there.</summary>
    public static string Typed(string lines, Action action)
    {
      var stdin = Console.In;
      var stdout = Console.Out;
      var written = new MemoryStream();
      Console.SetIn(new StringReader(lines));
      // A terminal's encoding: the runtimes take it for their standard output when they start.
      Console.SetOut(new StreamWriter(written, new UTF8Encoding(false)) { AutoFlush = true });
      try
      {
        action();
      }
      finally
      {
        // The finally block puts the real console back even when the action throws.
        Console.SetIn(stdin);
        Console.SetOut(stdout);
      }
      // The captured text is read only after the console has been restored.
      return Encoding.UTF8.GetString(written.ToArray());
    }

    /// <summary>Runs the code; returns what it printed.</summary>
    public static string Run(Code code)
    {
      var output = new MemoryStream();
      // The code's printing goes to this stream rather than to the console.
      code.Run(new RunContext { OutputStream = output });
      return Encoding.UTF8.GetString(output.ToArray());
    }
  }

  // An IronPython language whose runtime is never deployed, so it asks its start question.
  sealed class DeclinedIronPython : IronPython<TestIronPythonCode>
  {
    public DeclinedIronPython() : base("IronPython", "test.ironpython.declined") { }

    public override TestIronPythonCode CreateCode() => new TestIronPythonCode(this);

    /// <summary>
    /// A fixed runtime id that differs from the other IronPython language's.
    /// </summary>
    protected override string CreateRuntimeId(int major, int minor, int patch) => "py27-declined";
  }

  [Collection("start program")]
  public class StartProgramTests
  {
    /// <summary>
    /// Makes sure the host is started before any test in the class runs.
    /// </summary>
    static StartProgramTests() => StartProgram.Start();

    [Fact]
    public void IronPythonStartsWhenItsStartQuestionIsAnsweredYesAndRunsAScript()
    {
      var spec = new LanguageSpec("teltera.ironpython.python");

      // The typed "Yes" answers the start question, whose prompt the test then finds in the
      // written text.
      var written = StartProgram.Typed("Yes\n", () => Registrar.StartScriptingLanguages(spec));

      var language = RhinoCode.Languages.QueryLatest(spec);
      Assert.Contains("Initialize IronPython Runtime? (Yes No)", written);
      Assert.True(language.Status.IsReady, language.Status.Error?.Message);
      var code = language.CreateCode();
      code.Text.Set("import math\nprint(\"ipy\", sum(range(11)), math.sqrt(49))\n");
      // sum(range(11)) is 0 + 1 + ... + 10 = 55, and math.sqrt(49) prints as 7.0.
      Assert.Equal("ipy 55 7.0\n", StartProgram.Run(code));
    }

    [Fact]
    public void AStartQuestionAnsweredNoEndsTheStartWithTheLanguagesCancelError()
    {
      var language = new DeclinedIronPython();
      RhinoCode.Languages.Register(language);

      // The typed "No" answers the declined language's question, and the wait returns once its
      // status completes.
      StartProgram.Typed("No\n", () => RhinoCode.Languages.WaitStatusComplete(new LanguageSpec("test.ironpython.declined"), null));

      Assert.True(language.Status.IsComplete);
      Assert.Equal("IPY002", language.Status.Error.Id);
    }

    [Fact]
    public void APython3CodeOfTheDefaultTextAndTheExamplesRunOnTheHostsScriptLibrary()
    {
      var language = RhinoCode.Languages.QueryLatest(new LanguageSpec("teltera.pythonnet.python"));
      int objects = RhinoDoc.ActiveDoc.Objects.Count;
      string printed = null;

      // Example 2 runs as the main script: its prompts read the command line, then its curve is added.
      var written = StartProgram.Typed("0\n1\n10\n", () =>
      {
        // A new code holds the default text, which prints the "Hello World" checked below.
        StartProgram.Run(language.CreateCode());
        var example = language.CreateCode();
        // Appends a line that prints the first intersection point with one decimal per coordinate.
        example.Text.Set(language.Templates["Example 1.py"] + "print('%.1f,%.1f,%.1f' % (llinter[0].X, llinter[0].Y, llinter[0].Z))\n");
        printed = StartProgram.Run(example);
        example = language.CreateCode();
        example.Text.Set(language.Templates["Example 2.py"]);
        StartProgram.Run(example);
      });

      Assert.Contains("Hello World", written);
      // The three runs together add four objects to the active document.
      Assert.Equal(objects + 4, RhinoDoc.ActiveDoc.Objects.Count);
      // The appended line prints last, so the printed text ends with it.
      Assert.EndsWith("\n2.2,3.2,0.0\n", printed);
    }

    [Fact]
    public void ACSharpScriptComponentRunsAPython3ScriptWiredAsAPathToItsScriptInput()
    {
      var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".py");
      File.WriteAllText(path, "print('inputs', x, y)\na = 7\n");
      var document = new GH_Document();
      var source = new Param_String();
      source.SetPersistentData(path);
      var component = (CSharpComponent)CSharpComponent.Create("C#");
      component.UsingScriptInputParam = true;
      document.AddObject(source, false);
      document.AddObject(component, false);
      dynamic script = component.Params.Input[0];
      script.AddSource(source);
      var menu = new ContextMenuStrip();
      script.AppendMenuItems((ToolStripDropDown)menu);
      // Clicking "Input Is Path" makes the script input read its string as a file path; the next
      // two lines fill x and y, which sit at inputs 1 and 2 behind the script input.
      menu.Items.OfType<ToolStripMenuItem>().Single(i => i.Text == "Input Is Path").PerformClick();
      ((dynamic)component.Params.Input[1]).SetPersistentData(10);
      ((dynamic)component.Params.Input[2]).SetPersistentData(3);

      document.NewSolution(false);

      Assert.Empty(component.RuntimeMessages(GH_RuntimeMessageLevel.Error));
      Assert.Equal(new[] { "inputs 10 3" }, Items(component, "out"));
      // The script prints x and y into out and sets a to 7.
      Assert.Equal(new[] { "7" }, Items(component, "a"));
    }

    [Fact]
    public void TheLibraryInputsMenuOffersToSetALibrary()
    {
      var component = (CSharpComponent)CSharpComponent.Create("C#");
      component.UsingLibraryInputParam = true;
      new GH_Document().AddObject(component, false);
      var library = component.Params.Input.OfType<RhinoCodePluginGH.Parameters.ScriptLibraryParam>().Single();
      var menu = new ContextMenuStrip();

      library.AppendMenuItems((ToolStripDropDown)menu);

      // The item must be available, not merely present.
      Assert.Contains(menu.Items.Cast<ToolStripItem>(), i => i.Available && i.Text == "Set one " + library.Name);
    }

    /// <summary>
    /// Finds the output by nickname, reads branch {0} of its volatile data and turns each item into
    /// text.
    /// </summary>
    static string[] Items(GH_Component component, string output) =>
      component.Params.Output.Single(p => p.NickName == output).VolatileData.get_Branch(new Grasshopper.Kernel.Data.GH_Path(0)).Cast<object>().Select(o => o.ToString()).ToArray();
  }
}
