using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using EtoHeadless;
using Rhino;
using Rhino.Commands;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;
using RhinoCodePlatform.Projects;
using RhinoCodePlatform.Rhino3D;
using RhinoCodePlatform.Rhino3D.Projects;
using Xunit;

namespace Platform.Tests
{
  /// <summary> The platform started as the scripting plug-in starts it when the host loads it. </summary>
  public class StartTests
  {
    public StartTests()
    {
      HeadlessPlatform.Initialize();
      Registrar.StartScriptEditing();
    }

    [Fact]
    public void StartRegistersTheLanguagesStorageSitesAndPlatform()
    {
      var taxons = RhinoCode.Languages.Select(l => l.Id.Taxon.ToString()).ToArray();

      Assert.Subset(taxons.ToHashSet(), new[] { "teltera.rhinocode.text", "teltera.rhinocode.json", "teltera.rhinocode.yaml", "teltera.rhinocode.ini", "teltera.rhinocode.gitDotFile",
        "teltera.pythonnet.python", "teltera.ironpython.python", "teltera.roslyn.csharp", "teltera.gh1.grasshopper", "teltera.markdig.markdown" }.ToHashSet());
      Assert.Subset(RhinoCode.StorageSites.Select(s => s.Id.Id).ToHashSet(), new[] { "teltera.eto.file", "teltera.rhinoFiles.file", "console-http" }.ToHashSet());
      Assert.Contains(Rhino3DPlatform.Instance, RhinoCode.Platforms);
      Assert.True(Registrar.IsScriptingStarted());
    }

    // The libraries the editor's help tray lists: the host SDK, the node editor and its archive assembly.
    [Fact]
    public void ThePlatformListsTheHostAndNodeEditorAssemblies()
    {
      Assert.Equal(new[] { "RhinoCommon", "Grasshopper", "GH_IO" }, Rhino3DPlatform.Instance.EditorLibraries.Take(3).Select(l => l.Name));
    }

    [Fact]
    public void APipeClientsScriptRequestRunsAndAnswersItsOutput()
    {
      using (var client = new NamedPipeClientStream(".", $"rhinocode_remotepipe_{Process.GetCurrentProcess().Id}", PipeDirection.InOut))
      {
        client.Connect(10000);
        var writer = new StreamWriter(client) { AutoFlush = true };
        writer.WriteLine("{\"script\":{\"title\":\"b.cs\",\"text\":\"Console.Write(6*7);\"}}");

        Assert.Equal("{\"ok\":true,\"output\":\"42\"}", new StreamReader(client).ReadLine());
      }
    }

    // The data is the release project the plug-in builder embeds, as a built plug-in sends it on load.
    [Fact]
    public void AProjectIsDeserializedAndItsCSharpCommandRuns()
    {
      var folder = Path.Combine(Path.GetTempPath(), "plat-" + Guid.NewGuid());
      Directory.CreateDirectory(folder);
      var script = Path.Combine(folder, "Mark.cs");
      File.WriteAllText(script, "System.AppDomain.CurrentDomain.SetData(\"Mark\", 6 * 7);\n");
      var project = new Rhino3DProject(Guid.NewGuid(), new Rhino3DProjectSettings(Rhino3DProject.CreateBuildTarget(8), null));
      var command = project.Add(new Rhino3DCommand(Rhino3DCommandKind.Normal, new Uri(script)));

      var run = DeserializeAndRun(project, command);

      Assert.Equal(42, AppDomain.CurrentDomain.GetData("Mark"));
      Assert.Equal(Rhino.Commands.Result.Success, run.Outputs["commandResult"]);
    }

    // Deserializes the project as a built plug-in sends it on load, then runs the command interactively on the active document.
    InvokeContext DeserializeAndRun(Rhino3DProject project, Rhino3DProjectCode command)
    {
      var load = new InvokeContext();
      load.Inputs["projectAssembly"] = GetType().Assembly;
      load.Inputs["projectId"] = project.Id;
      load.Inputs["projectData"] = Rhino3DProject.EncryptProject(project.CreateRhinoProject());
      Assert.True(Rhino3DProjectServer.Instance.TryInvoke("plugins/v1/deserialize", load));
      var run = new InvokeContext();
      run.Inputs["command"] = Rhino3DProjectServer.MockCommand;
      run.Inputs["project"] = load.Outputs["project"];
      run.Inputs["projectId"] = command.Id;
      run.Inputs["doc"] = RhinoDoc.ActiveDoc;
      run.Inputs["runMode"] = RunMode.Interactive;
      Assert.True(Rhino3DProjectServer.Instance.TryInvoke("plugins/v1/run", run));
      return run;
    }

    // A command of a built plug-in sees the variables the project server gives it and answers its result through them.
    [Theory]
    [InlineData("Doc.cs", "__rhino_command_result__ = __rhino_doc__ == Rhino.RhinoDoc.ActiveDoc && __is_interactive__ ? Rhino.Commands.Result.Cancel : Rhino.Commands.Result.Failure;\n")]
    [InlineData("Doc.py", "import Rhino\n__rhino_command_result__ = Rhino.Commands.Result.Cancel if __rhino_doc__ == Rhino.RhinoDoc.ActiveDoc and __is_interactive__ else Rhino.Commands.Result.Failure\n")]
    public void AProjectCommandReadsTheDocumentAndSetsItsResult(string name, string text)
    {
      var folder = Path.Combine(Path.GetTempPath(), "plat-" + Guid.NewGuid());
      Directory.CreateDirectory(folder);
      File.WriteAllText(Path.Combine(folder, name), text);
      var project = new Rhino3DProject(Guid.NewGuid(), new Rhino3DProjectSettings(Rhino3DProject.CreateBuildTarget(8), null));
      var command = project.Add(new Rhino3DCommand(Rhino3DCommandKind.Normal, new Uri(Path.Combine(folder, name))));

      var run = DeserializeAndRun(project, command);

      Assert.Equal(Rhino.Commands.Result.Cancel, run.Outputs["commandResult"]);
    }

    /// <summary> Standard input as a keyboard: a read waits for a typed line. </summary>
    sealed class Keyboard : TextReader
    {
      readonly System.Collections.Concurrent.BlockingCollection<string> m_lines = new System.Collections.Concurrent.BlockingCollection<string>();

      public void Type(string line) => m_lines.Add(line);

      public override string ReadLine() => m_lines.Take();
    }

    // The text of a "command" job is the host's command-line input: its line answers the prompt waiting for standard input, as the debugger's Proceed does.
    [Fact]
    public void APipeCommandJobAnswersTheWaitingPrompt()
    {
      var stdin = Console.In;
      var keyboard = new Keyboard();
      Console.SetIn(keyboard);
      try
      {
        var prompt = new Rhino.Input.Custom.GetOption();
        prompt.AddOption("Proceed");
        var answer = System.Threading.Tasks.Task.Run(() => prompt.Get());
        using (var client = new NamedPipeClientStream(".", $"rhinocode_remotepipe_{Process.GetCurrentProcess().Id}", PipeDirection.InOut))
        {
          client.Connect(10000);
          new StreamWriter(client) { AutoFlush = true }.WriteLine("{\"job\":{\"endpoint\":\"command\",\"payload\":\"Proceed\"}}");
          Assert.Equal("{\"ok\":true,\"output\":\"\"}", new StreamReader(client).ReadLine());
        }

        Assert.True(answer.Wait(30000));
        Assert.Equal((Rhino.Input.GetResult.Option, "Proceed"), (answer.Result, prompt.Option().EnglishName));
      }
      finally
      {
        // the read of standard input still waiting takes a typed line: an Enter, which the next prompt reads
        keyboard.Type("");
        var enter = new Rhino.Input.Custom.GetOption();
        enter.AcceptNothing(true);
        enter.Get();
        Console.SetIn(stdin);
      }
    }

    // The platform's guards start at major version 8 and name the running version.
    [Fact]
    public void ACSharpScriptSeesTheHostVersionGuard()
    {
      var context = Rhino3DProjectServer.Instance.CreateContext();
      var output = new MemoryStream();
      context.OutputStream = output;

      RhinoCode.RunScript(new SourceCode("guard.cs", "#if RHINO_8_OR_GREATER\nConsole.Write(\"8+\");\n#endif\n#if RHINO_7_OR_GREATER\nConsole.Write(\" 7+\");\n#endif\n#if RHINO_8\nConsole.Write(\" 8\");\n#endif\n"), context);

      Assert.Equal("8+ 8", Encoding.UTF8.GetString(output.ToArray()));
    }
  }
}
