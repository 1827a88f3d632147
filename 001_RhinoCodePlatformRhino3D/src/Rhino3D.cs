/*
 * Starts the scripting platform inside Rhino in layers and lets the user drive a paused debugger
 * from the Rhino command prompt. StartScriptingLanguages and its async forms call
 * StartScriptEditing, which calls StartScripting, which calls StartPlatform and then
 * PrepareLanguages. Each step checks its own static flag, so repeating a call does no work once
 * that step has succeeded. StartPlatform reads the scripts root from persisted settings, registers
 * storage sites, creates and registers the platform and project server, and may start the pipe
 * server. Languages are then registered and waited on through a responder that reports status to
 * the command line or a progress bar.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Eto.Forms;

using Rhino;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;

using RhinoCodePlatform.Rhino3D.Languages;
using RhinoCodePlatform.Rhino3D.Languages.Python3;
using RhinoCodePlatform.Rhino3D.Projects;
using RhinoCodePlatform.Rhino3D.Server;
using RhinoCodePlatform.Rhino3D.Storages;
using RhinoCodePlatform.Themes;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Storage.Remote;
using Rhino.Runtime.Code.Platform;
using Rhino.Runtime.Code.Languages;

using RhinoCodeEditor;

namespace RhinoCodePlatform.Rhino3D;

public static class Registrar
{
  /// <summary>
  /// Plug-in id whose persistent settings PrepareRhinoCode reads for the scripts root path.
  /// </summary>
  private static readonly Guid s_rhinocode = new Guid("c9cba87a-23ce-4f15-a918-97645c05cde7");

  /// <summary>
  /// Held as object and cast back to Rhino3DServer where used; StartScriptServer sets it, and it is
  /// stopped when Rhino closes.
  /// </summary>
  private static object s_pipeServer;
  /// <summary>
  /// Set to the runtime returned by the Python 3 loader, so the Closing handler attached in
  /// PrepareLanguages can shut it down.
  /// </summary>
  private static object s_cpyInstance;

  /// <summary>Restore reports go to the command line (the runtime's console reporting).</summary>
  public static bool SendReportsToConsole => RhinoCode.ReportProgressToConsole;

  /// <summary>Package restore progress of a run, written to the command line; reporters that show it elsewhere derive from it and hand reports here while SendReportsToConsole is on.</summary>
  public class RhinoRestoreProgressReporter : Rhino.Runtime.Code.Execution.ContextProgressReporter
  {
    /// <summary>
    /// Reports that IsSilent flags are skipped; every other report's message becomes one
    /// command-line line.
    /// </summary>
    public override void Report(ProgressReport report)
    {
      if (!IsSilent(report))
        RhinoApp.WriteLine(report.Message);
    }
  }

  /// <summary>
  /// True only after StartPlatform succeeded and PrepareLanguages ran; storage sites and server
  /// status are not part of the check.
  /// </summary>
  public static bool IsScriptingStarted()
  {
    return _startedPlatform && _registeredLanguages;
  }
  public static bool IsScriptingLanguageStarted(LanguageSpec spec)
  {
    // A language counts as started when no registered language matching spec is still awaiting
    // startup.
    return IsScriptingStarted() && !RhinoCode.Languages.QueryRegistered().QueryAwaiting(spec).Any();
  }

  public static void StartPlatform(bool startServer = true)
  {
    if (_startedPlatform)
      return;

    // Sets the scripts directory from settings and starts the purge before the platform is
    // created.
    PrepareRhinoCode();
    PrepareStorageSites();

    // If Create returns false, nothing is registered and _startedPlatform stays false, so the next
    // call runs PrepareRhinoCode and Create again; storage sites are guarded by their own flag.
    if (Rhino3DPlatform.Create())
    {
      RhinoCode.Platforms.Register(Rhino3DPlatform.Instance);
      RhinoCode.ProjectServers.Register(Rhino3DProjectServer.Instance);

      RhinoCode.Logger.Info($"Operating System: {Environment.OSVersion}");

      // A failure to start the server is caught inside StartScriptServer and only logged, so the
      // platform still counts as started.
      if (startServer)
        StartScriptServer(Rhino3DPlatform.Instance);

      _startedPlatform = true;
    }
  }
  public static void StartScripting(bool startServer = true)
  {
    StartPlatform(startServer);
    PrepareLanguages();
  }
  public static void StartScriptEditing(bool startServer = true)
  {
    StartScripting(startServer);
    // Assigned on every call, even when the steps above were already done, so each call installs a
    // new theme instance.
    CodeEditor.ActiveTheme = new Rhino3DTheme();
  }

  public static void StartScriptingLanguages(LanguageSpec spec, bool startServer = true)
  {
    // Returning early here skips both the editor setup and a second wait once the language is
    // ready.
    if (IsScriptingLanguageStarted(spec))
      return;

    // With console reporting on, status goes to the command line through the responder overload
    // instead of the progress bar.
    if (RhinoCode.ReportProgressToConsole)
    {
      StartScriptingLanguages(new RhinoWriteStatusResponder(), spec, startServer);
      return;
    }

    StartScriptEditing(startServer);

    // The wait and the hiding of the progress meter run through Invoke on the Eto application;
    // with no application instance, the wait is skipped entirely.
    Application.Instance?.Invoke(() =>
    {
      RhinoCode.Languages.WaitStatusComplete(spec, new RhinoProgressBarLanguageStatusResponder());
      StatusBar.HideProgressMeter();
    });
  }
  /// <summary>
  /// The caller supplies the responder, so no progress meter is hidden afterwards here.
  /// </summary>
  public static void StartScriptingLanguages(ILanguageQueryResponder responder, LanguageSpec spec, bool startServer = true)
  {
    if (IsScriptingLanguageStarted(spec))
      return;

    StartScriptEditing(startServer);
    RhinoCode.Languages.WaitStatusComplete(spec, responder);
  }

  public static Task StartScriptingLanguagesAsync(LanguageSpec spec, bool startServer = true)
  {
    if (IsScriptingLanguageStarted(spec))
      return Task.CompletedTask;

    if (RhinoCode.ReportProgressToConsole)
      return StartScriptingLanguagesAsync(new RhinoWriteStatusResponder(), spec, startServer);

    StartScriptEditing(startServer);

    // This returns a completed task when there is no Eto application instance, so nothing is
    // awaited in that case.
    return Application.Instance?.InvokeAsync(async () =>
    {
      await RhinoCode.Languages.WaitStatusCompleteAsync(spec, new RhinoProgressBarLanguageStatusResponder());
      StatusBar.HideProgressMeter();
    }) ?? Task.CompletedTask;
  }
  public static Task StartScriptingLanguagesAsync(ILanguageQueryResponderAsync responder, LanguageSpec spec, bool startServer = true)
  {
    if (IsScriptingLanguageStarted(spec))
      return Task.CompletedTask;

    StartScriptEditing(startServer);
    return RhinoCode.Languages.WaitStatusCompleteAsync(spec, responder);
  }

  /// <summary>
  /// Each flag is set only after its step completes, so a step that throws or fails is tried again
  /// on the next call.
  /// </summary>
  private static bool _startedPlatform = false;
  private static bool _registeredStorageSites = false;
  private static bool _registeredLanguages = false;
  private static bool _startedServer = false;

  private static void StartScriptServer(IPlatform platform)
  {
    if (_startedServer)
      return;

    try
    {
      // The field is stored before Start, so if Start throws it keeps that instance while
      // _startedServer stays false, and a later call creates a new server.
      s_pipeServer = new Rhino3DServer(platform);
      ((Rhino3DServer)s_pipeServer).Start();

      // Attached only after Start returned, so the Stop on close is never wired up for a server
      // that failed to start.
      RhinoApp.Closing += delegate
      {
        (s_pipeServer as Rhino3DServer)?.Stop();
      };

      _startedServer = true;
    }
    catch (Exception ex)
    {
      // The exception is written to the command line and swallowed, so StartPlatform carries on.
      RhinoApp.WriteLine($"Error registering rhincode server | {ex}");
    }
  }
  private static void PrepareStorageSites()
  {
    if (_registeredStorageSites)
      return;

    RhinoCode.StorageSites.TryRegister(new EtoFileStorageSite());
    RhinoCode.StorageSites.TryRegister(new RhinoFilesStorageSite());
    RhinoCode.StorageSites.TryRegister(new ConsoleHttpStorageSite(Rhino3DPlatform.InstanceHost));

    // Set regardless of what the TryRegister calls return, since their results are ignored.
    _registeredStorageSites = true;
  }
  private static void PrepareLanguages()
  {
    if (_registeredLanguages)
      return;

    // The text-only formats share TextCapabilities and TextLoader.StartTextLanguage and differ
    // only in identity and in the specifiers that map file extensions to them.
    RhinoCode.Languages.Register(new LanguageIdentity("Plain Text", "teltera.rhinocode.text", new Version(1, 0)),
      TextLoader.TextCapabilities, StorageExtensionLanguageSpecifier.PlainTextSpecifiers,
      TextLoader.StartTextLanguage);

    RhinoCode.Languages.Register(new LanguageIdentity("JSON", "teltera.rhinocode.json", new Version(1, 0)),
      TextLoader.TextCapabilities, StorageExtensionLanguageSpecifier.JSONSpecifiers,
      TextLoader.StartTextLanguage);
    RhinoCode.Languages.Register(new LanguageIdentity("Yaml", "teltera.rhinocode.yaml", new Version(1, 0)),
      TextLoader.TextCapabilities, StorageExtensionLanguageSpecifier.YamlSpecifiers,
      TextLoader.StartTextLanguage);
    RhinoCode.Languages.Register(new LanguageIdentity("Ini", "teltera.rhinocode.ini", new Version(1, 0)),
      TextLoader.TextCapabilities, StorageExtensionLanguageSpecifier.IniSpecifiers,
      TextLoader.StartTextLanguage);
    RhinoCode.Languages.Register(new LanguageIdentity("Git DotFile", "teltera.rhinocode.gitDotFile", new Version(1, 0)),
      TextLoader.TextCapabilities, StorageExtensionLanguageSpecifier.GitDotFileSpecifiers,
      TextLoader.StartTextLanguage);

    // Python 3 accepts any support capability and, like IronPython and C#, also matches files by a
    // hash-bang line as well as by extension.
    RhinoCode.Languages.Register(new LanguageIdentity("Python", "teltera.pythonnet.python", new Version(3, 9, 10)),
      LanguageCapabilities.ExecutableTracableText.WithSupport(SupportCapabilities.Any).WithEnviron(),
      StorageExtensionLanguageSpecifier.Python3Specifiers.AsEnumerable<ILanguageSpecifier>().Append(TextLanguageSpecifier.HashBang),
      (LanguageIdentity identity) =>
      {
        // Keeps the started runtime so the Closing handler below can call Shutdown on it.
        ILanguage runtime = Python3Loader.StartPython3Language(identity);
        s_cpyInstance = runtime;
        return runtime;
      });
    // IronPython supports only diagnostics and completion; C# below supports only diagnostics.
    RhinoCode.Languages.Register(new LanguageIdentity("IronPython", "teltera.ironpython.python", new Version(2, 7, 12)),
      LanguageCapabilities.ExecutableTracableText.WithSupport(SupportCapabilities.Diagnostics | SupportCapabilities.Completion).WithEnviron(),
      StorageExtensionLanguageSpecifier.Python2Specifiers.AsEnumerable<ILanguageSpecifier>().Append(TextLanguageSpecifier.HashBang),
      Python2Loader. StartPython2Language);

    RhinoCode.Languages.Register(new LanguageIdentity("C#", "teltera.roslyn.csharp", new Version(9, 0)),
      LanguageCapabilities.ExecutableTracableText.WithSupport(SupportCapabilities.Diagnostics).WithEnviron(),
      StorageExtensionLanguageSpecifier.CSharpSpecifiers.AsEnumerable<ILanguageSpecifier>().Append(TextLanguageSpecifier.HashBang),
      RoslynLoader.StartCSharpLanguage);

    RhinoCode.Languages.Register(new LanguageIdentity("Grasshopper", "teltera.gh1.grasshopper", new Version(1, 0)),
      GrasshopperLoader.Grasshopper1Capabilities, GrasshopperLoader.Grasshopper1Specifiers,
      GrasshopperLoader.StartGrasshopper1Language);

    // Markdown is registered as non-executable text.
    RhinoCode.Languages.Register(new LanguageIdentity("Markdown", "teltera.markdig.markdown", new Version(0, 30, 4)),
      LanguageCapabilities.NonExecutableText, StorageExtensionLanguageSpecifier.MarkdownSpecifiers,
      MarkdownLoader.StartMarkdownLanguage);

    // The handler is attached once, guarded by _registeredLanguages, and does nothing if Python
    // was never started or is not an TelteRaPython.
    RhinoApp.Closing += delegate
    {
      (s_cpyInstance as TelteRaPython)?.Shutdown();
    };

    // Set last, so IsScriptingStarted reports false until every language above is registered.
    _registeredLanguages = true;
  }
  private static void PrepareRhinoCode()
  {
    // With no settings for this id, the current scripts directory is left unchanged.
    PersistentSettings persistent = PersistentSettings.FromPlugInId(s_rhinocode);
    if (persistent != null)
    {
      string scriptsRoot = persistent.GetString("RootPath", null);
      // A blank or whitespace path is ignored instead of becoming the directory.
      if (!string.IsNullOrWhiteSpace(scriptsRoot))
        RhinoCode.SetDirectory(scriptsRoot);
    }

    // The purge task is started with a 60-day span but not awaited, so startup continues without
    // waiting for it.
    RhinoCode.RunPurgeAsync(TimeSpan.FromDays(60));
  }
}

/// <summary>
/// Lets the user pick the next debug step on the Rhino command prompt when execution pauses.
/// </summary>
internal sealed class Rhino3DDebugControls : Rhino.Runtime.Code.Execution.Debugging.DebugControls
{
  public override Rhino.Runtime.Code.Execution.Debugging.DebugAction Pause()
  {
    // Cleared first, so only an action that Proceed stores during this pause is picked up by the
    // prompt.
    lock (_actionLock)
      _action = null;

    // The prompt runs through Invoke on the Eto application, and this caller waits for the action
    // the user picks.
    Rhino.Runtime.Code.Execution.Debugging.DebugAction action = Application.Instance.Invoke(delegate ()
    {
      return AskForOptionsOnRhinoPrompt();
    });

    lock (_actionLock)
      _action = action;

    return _action.Value;
  }
  /// <summary>
  /// Stores the action and then scripts "Proceed" into the waiting prompt, which selects the
  /// Proceed option and makes the prompt return this stored action.
  /// </summary>
  public override void Proceed(Rhino.Runtime.Code.Execution.Debugging.DebugAction action)
  {
    _action = action;
    RhinoApp.RunScript("Proceed", false);
  }

  private Rhino.Runtime.Code.Execution.Debugging.DebugAction AskForOptionsOnRhinoPrompt()
  {
    // Lets Rhino process pending work before the prompt is shown.
    RhinoApp.Wait();

    using (GetOption go = new GetOption())
    {
      // With transparent commands off, other commands cannot run inside this prompt.
      go.EnableTransparentCommands(false);
      go.SetCommandPrompt(Localization.LocalizeString("Select Action", 543));

      // The option that Proceed() answers from code; unlike the others, it is not localized.
      int responseProceed = go.AddOption("Proceed", "P", true);
      int responseContinue = go.AddOption(Localization.LocalizeString("Continue", 544));
      int responseStepIn = go.AddOption(Localization.LocalizeString("StepIn", 546));
      int responseStepOver = go.AddOption(Localization.LocalizeString("StepOver", 545));
      int responseStepOut = go.AddOption(Localization.LocalizeString("StepOut", 547));
      int responseRunToEnd = go.AddOption(Localization.LocalizeCommandOptionName("RunToEnd", 12));
      int responseStop = go.AddOption(Localization.LocalizeString("Stop", 548));

      while (true)
      {
        // Results other than an option, such as a cancel, just prompt again; only Stop or a
        // returned action leaves the loop.
        GetResult result = go.Get();

        if (result == GetResult.Option)
        {
          int index = go.Option().Index;
          if (responseProceed == index)
          {
            // If Proceed is picked before any action was stored, the prompt is shown again.
            if (!_action.HasValue)
              continue;

            return _action.Value;
          }
          if (responseContinue == index)
            return Rhino.Runtime.Code.Execution.Debugging.DebugAction.Continue;
          if (responseStepIn == index)
            return Rhino.Runtime.Code.Execution.Debugging.DebugAction.StepIn;
          if (responseStepOver == index)
            return Rhino.Runtime.Code.Execution.Debugging.DebugAction.StepOver;
          if (responseStepOut == index)
            return Rhino.Runtime.Code.Execution.Debugging.DebugAction.StepOut;
          if (responseRunToEnd == index)
            return Rhino.Runtime.Code.Execution.Debugging.DebugAction.RunToEnd;
          // Breaks out to the Stop return below the loop.
          if (responseStop == index)
            break;
        }
      }

      return Rhino.Runtime.Code.Execution.Debugging.DebugAction.Stop;
    }
  }

  public Rhino3DDebugControls()
  {
  }

  /// <summary>
  /// Null means no action has been supplied for the current pause.
  /// </summary>
  private Rhino.Runtime.Code.Execution.Debugging.DebugAction? _action;
  private readonly object _actionLock = new object();
}
