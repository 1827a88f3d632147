/*
 * Commands for editor tools and language runtimes: the command prompt, the options dialog, a file
 * prompt over the explorer library, the logger window, a Python 3 shell and a Python 3 engine
 * reload. The shell command derives the runtime folder from the latest Python 3 language's default
 * environment. It writes a bootstrap script and python and pip wrapper scripts into that folder's
 * shell subfolder, then starts Terminal on the bootstrap script. Both Python commands are enabled
 * only while some language passes the Python 3 spec, and they log and report their failures as
 * editor errors.
 */
using Eto.Forms;

using RhinoCodeEditor.Attributes;
using RhinoCodeEditor.Editor.Dialogs;

namespace RhinoCodeEditor.Editor.Commands;

[CommandId("editor.openCommandPrompt", Keys.Shift | Keys.P, true, false)]
sealed class OpenCommandPromptCommand : WithInitCommand
{
  public OpenCommandPromptCommand()
  {
    Title = L("Open Command Prompt");
    Description = L("Open editor command prompt");
  }

  public override Task ExecuteWith(RCE rce)
  {
    rce.PromptCommands();
    return Task.CompletedTask;
  }
}

[CommandId("editor.editorOptions", Keys.Comma, true, true)]
sealed class OpenEditorOptionsCommand : WithInitCommand
{
  public OpenEditorOptionsCommand()
  {
    Title = L("Options");
    Description = L("Open script editor options");
  }

  public override Task ExecuteWith(RCE rce)
  {
    EditorOptionsDialog.ShowDialog(rce);
    return Task.CompletedTask;
  }
}

[CommandId("editor.openFilePrompt", Keys.P, true, false)]
sealed class OpenFilePromptCommand : WithEditorReadyNotEmbeddedCommand
{
  public OpenFilePromptCommand()
  {
    Title = L("Open File Prompt");
    Description = L("Open from a list of files shown in explorer panel");
  }

  public override StateScope StateScope { get; protected set; } =
    StateScope.CurrentStateChange |
    StateScope.ExplorerDirectoryChanged;

  public override Task ExecuteWith(RCE rce)
  {
    rce.Browser.Explorer.PromptFiles(rce);
    return Task.CompletedTask;
  }

  public override void UpdateState(RCE rce)
  {
    base.UpdateState(rce);
    // Enabled only while the explorer has a library to list files from. ExplorerDirectoryChanged
    // is in the scope because that can change.
    Enabled = Enabled && rce.Browser.Explorer.HasLibrary;
  }
}

[CommandId("editor.openPythonShell", Keys.None, true, true)]
sealed class OpenPythonShellCommand : WithEditorReadyNotEmbeddedCommand
{
  public OpenPythonShellCommand()
  {
    Title = L("Open Python 3 Shell");
    Description = L("Open new terminal window to run python or pip");
  }

  public override StateScope StateScope { get; protected set; } = StateScope.CurrentStateChange | StateScope.LanguagesReadyChanged;

  public override Task ExecuteWith(RCE rce) {
    // QueryLatest picks the newest Python 3 language. If none is found, the command does nothing.
    var language = RhinoCode.Languages.QueryLatest(LanguageSpec.Python3);

    if (language is not null)
      try {
        // Goes two directory levels up from the default environment's location, so /r/envs/default
        // gives /r. A missing default environment throws and lands in the catch below.
        var runtimePath = Path.GetDirectoryName(
          Path.GetDirectoryName(
            language.Environs.OfIdentity("default")!.Location))!;

        var shellPath = Path.Combine(runtimePath, "shell");
        shellPath.EnsureDirectory();

        // The scripts are rewritten on every run, so they match the current message and Python
        // version.
        var scriptPath = EnsureBootstrapScript(shellPath);

        EnsurePythonBinaries(language, shellPath);

        // open -a Terminal runs the bootstrap script in a Terminal window. UseShellExecute must be
        // false for EnvironmentVariables to apply, and PIP_CONFIG_FILE points pip at
        // runtimePath/pip.ini.
        Process.Start(new ProcessStartInfo {
          FileName = "open",
          WorkingDirectory = runtimePath,
          UseShellExecute = false,
          ArgumentList = { "-a", "Terminal", scriptPath },
          EnvironmentVariables = {
            ["PIP_CONFIG_FILE"] = Path.Combine(runtimePath, "pip.ini")
          }
        });
      } catch (Exception e) {
        // Any failure, such as a missing environment or a failed write, is logged with the
        // exception and shown to the user without being rethrown.
        RhinoCode.Logger.Error($"Error opening python shell | {e}");
        rce.NotifyError(L("Error Opening Python 3 Shell"));
      }

    return Task.CompletedTask;
  }

  public override void UpdateState(RCE rce)
  {
    base.UpdateState(rce);
    Enabled = Enabled && RhinoCode.Languages.WherePasses(LanguageSpec.Python3).Any();
  }

  const string SHELL_MESSAGE =
    "Run python that ships with Rhino:\n" +
    "    python\n\n" +
    "Run pip that ships with Rhino:\n" +
    "    pip\n\n" +
    "List already installed packages, in an environment run:\n" +
    "    pip list --path \"./site-env/<environment-name>\"\n\n" +
    "List already installed packages under libs/site-packages, run:\n" +
    "    pip list\n\n" +
    "Install a package into any of package environments under /site-env, run:\n" +
    "    pip install <package-name> --target \"./site-env/<environment-name>\"\n\n" +
    "Install a package under libs/site-packages, run:\n" +
    "    pip install <package-name>\n\n" +
    "PIP_CONFIG_FILE env var is set to custom ./pip.ini file on this shell\n";
  const string PYTHON_BIN = "python";
  const string PIP_BIN = "pip";
  const string BOOTSTRAP_SCRIPT_NAME = "open-shell";
  /// <summary>
  /// The heredoc prints the message filled into {0}. The script sits at
  /// runtimePath/shell/open-shell, so two dirname calls on $0 give runtimePath back. Prepending
  /// runtimePath/shell to PATH makes the python and pip wrappers take precedence over others on
  /// PATH. exec $SHELL then replaces the script with an interactive shell.
  /// </summary>
  const string BOOTSTRAP_SCRIPT =
    "#! /bin/bash\n" +
    "clear\n" +
    "cat <<EOF\n" +
    "{0}\n" +
    "EOF\n" +
    "runtimePath=$(dirname $(dirname $0))\n" +
    "cd $runtimePath\n" +
    "export PATH=\"$runtimePath/shell:$PATH\"\n" +
    "exec $SHELL\n";
  /// <summary>
  /// Filled with the major and minor version, so 3.9 gives ./python3.9. The path is relative and
  /// resolves against the working directory, which the bootstrap script sets to runtimePath.
  /// </summary>
  const string PYTHON_BIN_SCRIPT =
    "#! /bin/bash\n" +
    "./python{0}.{1} \"$@\"\n";
  /// <summary>
  /// Same relative interpreter path, run with -m pip so pip uses that interpreter.
  /// </summary>
  const string PIP_BIN_SCRIPT =
    "#! /bin/bash\n" +
    "./python{0}.{1} -m pip \"$@\"\n";
  /// <summary>
  /// Called with the shell folder. It writes the filled-in bootstrap script there and returns the
  /// full path that the open command runs.
  /// </summary>
  static string EnsureBootstrapScript(string runtimePath) {
    var scriptPath = Path.Combine(runtimePath, BOOTSTRAP_SCRIPT_NAME);
    var script = string.Format(BOOTSTRAP_SCRIPT, SHELL_MESSAGE);
    WriteExecScript(scriptPath, script);
    return scriptPath;
  }
  static void EnsurePythonBinaries(
    ILanguage cpython,
    string runtimePath)
  {
    // Only the major and minor parts of the language version are used in the wrapper names.
    var ver = cpython.Id.Version;
    var major = ver.Major;
    var minor = ver.Minor;

    var python = Path.Combine(runtimePath, PYTHON_BIN);
    var pythonScript = string.Format(PYTHON_BIN_SCRIPT, major, minor);
    WriteExecScript(python, pythonScript);

    var pip = Path.Combine(runtimePath, PIP_BIN);
    var pipScript = string.Format(PIP_BIN_SCRIPT, major, minor);
    WriteExecScript(pip, pipScript);
  }
  static void WriteExecScript(
    string filename,
    string script)
  {
    using (TextWriter sw = new StreamWriter(filename))
    {
      // Writes one line at a time. Once NewLine is set to \n, each following WriteLine ends with a
      // Unix line feed.
      foreach (var line in script.ToLines(true))
      {
        sw.WriteLine(line);
        sw.NewLine = "\n";
      }
    }

    // Adds execute permission for user, group and others on top of the existing mode, so the
    // scripts can be run directly by name.
    File.SetUnixFileMode(filename,
      File.GetUnixFileMode(filename) |
      UnixFileMode.UserExecute |
      UnixFileMode.GroupExecute |
      UnixFileMode.OtherExecute);
  }
}

[CommandId("editor.openRhinoCodeLogs", Keys.Shift | Keys.L, true, true)]
sealed class OpenRhinoCodeLogsCommand : WithEditorReadyCommand
{
  public OpenRhinoCodeLogsCommand()
  {
    Title = L("Open Logger");
    Description = L("Open Script Editor logger window");
  }

  public override Task ExecuteWith(RCE rce)
  {
    Logger.RCL.Open(rce);
    // Dismisses the active notification after the logger window opens.
    rce.ActiveState.DismissNotification();
    return Task.CompletedTask;
  }
}

[CommandId("editor.reloadCPythonEngine", Keys.None, true, true)]
sealed class ReloadCPythonEngineCommand : WithLanguageRuntimeCommand
{
  public ReloadCPythonEngineCommand()
  {
    Title = L("Reload Python 3 (CPython) Engine");
    Description = L("Reloads Python 3 engine. " +
      "This attempts to reload all imported python modules. " +
      "Use this when creating and testing a python module.");
  }

  public override StateScope StateScope { get; protected set; } =
    StateScope.CurrentStateChange |
    StateScope.LanguagesReadyChanged;

  public override Task ExecuteWith(RCE rce)
  {
    // Only the newest Python 3 language is reloaded. If none is found, the command does nothing.
    var runtime = RhinoCode.Languages.QueryLatest(LanguageSpec.Python3);
    if (runtime is not null)
      try
      {
        // Success and failure are both logged. The user sees an info message or an error
        // notification, and the exception is not rethrown.
        runtime.Runtime.Reload();
        RhinoCode.Logger.Info($"Successfully reloaded {runtime} engine");
        rce.ShowInfo(L("Successfully Reloaded Python 3"));
      }
      catch (Exception e)
      {
        RhinoCode.Logger.Error($"Error reloading {runtime} engine | {e}");
        rce.NotifyError(L("Error Reloading Python 3"));
      }
    return Task.CompletedTask;
  }

  public override void UpdateState(RCE rce)
  {
    base.UpdateState(rce);
    // Same availability check as the shell command: any language passing the Python 3 spec enables
    // it.
    Enabled = Enabled && RhinoCode.Languages.WherePasses(LanguageSpec.Python3).Any();
  }
}
