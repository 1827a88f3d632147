// Stands in for the CAD host application: loads the plug-in parts and runs the commands typed on its command line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Rhino;
using Rhino.Commands;
using Rhino.PlugIns;

namespace Host
{
  public static class Program
  {
    /// <summary>The plug-in assemblies loaded from beside Host.exe (each a ProjectReference of Host.csproj).</summary>
    public static readonly string[] PlugInAssemblies =
    {
      "LakeHousePlugin.dll",
      "ShrinkWrap.dll",
      "RhinoRoslyn.dll",
      "RhinoCPython.dll",
      "RhinoCodePlugin.Commands.Tests.dll",
    };

    /// <summary>The node-editor libraries loaded from beside Host.exe (each a ProjectReference of Host.csproj).</summary>
    public static readonly string[] NodeEditorAssemblies =
    {
      "ScriptComponents.dll",
      "RhinoCodePluginGH.dll",
      "XformComponents.dll",
    };

    static readonly Dictionary<string, Command> s_commands = new Dictionary<string, Command>(StringComparer.OrdinalIgnoreCase);

    public static void Main()
    {
      // With a display, the splash shows while the plug-ins load and fades away once loading is complete, as the host shows it.
      bool splash = Environment.GetEnvironmentVariable("DISPLAY") != null;
      if (splash)
        RhinoSplash.SplashController.ShowView(Environment.GetCommandLineArgs());
      Start();
      if (splash)
        RhinoSplash.SplashController.RhinoLoadComplete();
      RaiseApp("OnInitialized");
      while (true)
      {
        RaiseApp("OnIdle");
        Console.Write("Command: ");
        // The host's UI loop runs while the command line waits for a line; the command line reads a script's lines
        // (RhinoApp.RunScript) before standard input.
        bool scripted = false;
        var read = Task.Run(() => NextLine(out scripted));
        RunUntil(read);
        var line = read.Result;
        if (line == null)
        {
          Console.WriteLine();
          RaiseApp("OnClosing");
          // The splash fades on its own thread; the program ends once it has closed.
          if (splash)
            RhinoSplash.SplashController.WaitForClose(30000);
          return;
        }
        if (scripted || Console.IsInputRedirected)
          Console.WriteLine(line);
        // An ESC character for a line is the escape key, pressed with no command running.
        if (line == "\u001b")
          RaiseApp("OnEscapeKeyPressed");
        else if (line.Trim().Length > 0)
          RunCommand(line);
      }
    }

    /// <summary>
    /// The host's UI loop until the task ends: what windows and the script editor posted to the UI thread (such as
    /// the continuations of the editor's awaits) runs.
    /// </summary>
    public static void RunUntil(Task task)
    {
      while (!task.Wait(10))
        if (SynchronizationContext.Current is System.Windows.Forms.WindowsFormsSynchronizationContext)
          System.Windows.Forms.Application.DoEvents();
    }

    /// <summary>Sets up the headless Eto platform and loads every plug-in part.</summary>
    public static void Start()
    {
      EtoHeadless.HeadlessPlatform.Initialize();
      // Dialogs (file dialogs, message boxes) read their answers through the command line's one reader.
      EtoHeadless.HeadlessPlatform.ReadLine = prompt => (string)s_readLine.Invoke(null, new object[] { prompt });
      // A language's start question, when a caller waits on that language, is a Yes/No message box: the next command-line line answers it.
      Rhino.Runtime.Code.Languages.LanguageStatus.QueryUser = (language, query) =>
      {
        var answer = Rhino.UI.Dialogs.ShowMessage(query.Message, language?.Id.Name, Rhino.UI.ShowMessageButton.YesNo, Rhino.UI.ShowMessageIcon.Information);
        return answer == Rhino.UI.ShowMessageResult.Cancel ? (bool?)null : answer == Rhino.UI.ShowMessageResult.Yes;
      };
      var folder = Path.GetDirectoryName(typeof(Program).Assembly.Location);
      foreach (var name in PlugInAssemblies)
        Load(Assembly.LoadFrom(Path.Combine(folder, name)));
      foreach (var name in NodeEditorAssemblies)
        NodeEditor.Load(Assembly.LoadFrom(Path.Combine(folder, name)));
      // The host's own commands (Import, LoadPlugIn, NodeSolve, NodeUpgrade, NodeSave, NodeLibraries).
      Load(typeof(Program).Assembly);
    }

    // Creates each plug-in and calls its load hook, then makes one instance of each command.
    internal static void Load(Assembly assembly)
    {
      var onLoad = typeof(PlugIn).GetMethod("OnLoad", BindingFlags.Instance | BindingFlags.NonPublic);
      foreach (var type in assembly.GetTypes())
      {
        if (type.IsAbstract || !type.IsSubclassOf(typeof(PlugIn)))
          continue;
        var args = new object[] { null };
        var code = (LoadReturnCode)onLoad.Invoke(Activator.CreateInstance(type), args);
        if (code != LoadReturnCode.Success)
          RhinoApp.WriteLine($"Unable to load {type.FullName}: {args[0]}");
      }
      foreach (var type in assembly.GetTypes())
      {
        if (type.IsAbstract || !type.IsSubclassOf(typeof(Command)))
          continue;
        var command = (Command)Activator.CreateInstance(type);
        s_commands[command.EnglishName] = command;
      }
    }

    /// <summary>Prompts for a file name on the next line: Cancel when none is typed, Failure when the file is not there.</summary>
    internal static Result ReadFileName(string prompt, out string path)
    {
      path = (string)s_readLine.Invoke(null, new object[] { prompt });
      if (string.IsNullOrEmpty(path))
        return Result.Cancel;
      if (!File.Exists(path))
      {
        RhinoApp.WriteLine($"File not found: {path}");
        return Result.Failure;
      }
      return Result.Success;
    }

    /// <summary>Runs a command line: a command name, or '-' and a name to run it scripted.</summary>
    public static Result RunCommand(string line)
    {
      var name = line.Trim();
      var mode = RunMode.Interactive;
      if (name.StartsWith("-"))
      {
        mode = RunMode.Scripted;
        name = name.Substring(1);
      }
      if (!s_commands.TryGetValue(name, out var command))
      {
        RhinoApp.WriteLine($"Unknown command: {name}");
        return Result.Failure;
      }
      var runCommand = typeof(Command).GetMethod("RunCommand", BindingFlags.Instance | BindingFlags.NonPublic);
      RaiseApp("OnCommandBegin");
      try
      {
        return (Result)runCommand.Invoke(command, new object[] { RhinoDoc.ActiveDoc, mode });
      }
      catch (TargetInvocationException e)
      {
        RhinoApp.WriteLine($"{command.EnglishName} failed: {e.InnerException}");
        return Result.Failure;
      }
      finally
      {
        RaiseApp("OnCommandEnd");
      }
    }

    static readonly Type s_commandLine = typeof(RhinoApp).Assembly.GetType("Rhino.Input.CommandLineInput");
    static readonly MethodInfo s_readLine = s_commandLine.GetMethod("ReadLine", BindingFlags.Static | BindingFlags.NonPublic);

    /// <summary>The next line of the host SDK's command line (scripted when RunScript gave it).</summary>
    internal static string NextLine(out bool scripted)
    {
      var args = new object[] { false };
      var line = (string)s_commandLine.GetMethod("NextLine", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, args);
      scripted = (bool)args[0];
      return line;
    }

    /// <summary>Tells the host SDK of an application event (the escape key, start, idle, closing, a command's begin and end).</summary>
    static void RaiseApp(string name) =>
      typeof(RhinoApp).GetMethod(name, BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
  }
}
