/*
 * Resets the deployed runtime of the latest Python 3 language. Per the description, this purges
 * installed modules and requires a restart. ExecuteWith calls Runtime.Reset, logs the result and
 * prompts the user with a warning to restart Rhino. Any exception is logged in full and reported
 * through a short localized error notice. When no Python 3 language is registered, the call does
 * nothing. UpdateState enables the command only while one exists, re-checked on state and
 * language-ready changes.
 */
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Languages;

using RhinoCodeEditor.Attributes;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace RhinoCodeEditor.Editor.Commands;

/// <summary>
/// Reset python runtime.
/// </summary>
[CommandId(IdResetRuntime)]
internal sealed class ResetCPythonRuntimeCommand : WithLanguageRuntimeCommand
{
  #region Command Build

  /// <inheritdoc/>
  public override StateScope StateScope { get; protected set; } =
    StateScope.CurrentStateChange |
    StateScope.LanguagesReadyChanged;

  /// <inheritdoc cref="ResetCPythonRuntimeCommand"/>
  public ResetCPythonRuntimeCommand()
  {
    Title = Rhino.UI.Localization.LocalizeString("Reset Python 3 (CPython) Runtime", 536);
    Description = Rhino.UI.Localization.LocalizeString(
      "Resets Python 3 runtime deployed under .rhinocode directory. This purges all installed python modules and creates a fresh runtime deployment. Requires restarting Rhino", 535);
  }

  #endregion

  #region Command Actions

  /// <inheritdoc/>
  public override Task ExecuteWith(RCE rce)
  {
    ILanguage python = RhinoCode.Languages.QueryLatest(LanguageSpec.Python3);

    // A null result from QueryLatest means no Python 3 language is available; the command then
    // returns without touching any runtime or showing a message.
    if (python is not null)
    {
      try
      {
        // Success raises a warning prompt rather than a plain info message, because the reset only
        // takes full effect after Rhino restarts.
        python.Runtime.Reset();

        RhinoCode.Logger.Info($"Successfully reset {python} runtime");
        rce.PromptWarningMessage(Rhino.UI.Localization.LocalizeString("Successfully Reset Python 3. Restart Rhino!", 537));
      }
      catch (Exception error)
      {
        // Error details stay in the log; the user gets only the localized notice.
        RhinoCode.Logger.Error($"Error resetting {python} runtime | {error}");
        rce.NotifyError(Rhino.UI.Localization.LocalizeString("Error Resetting Python 3", 578));
      }
    }

    return Task.CompletedTask;
  }

  /// <inheritdoc/>
  public override void UpdateState(RCE rce)
  {
    base.UpdateState(rce);

    // The &= keeps the base enablement rule and adds the requirement that a Python 3 language is
    // registered.
    Enabled &= RhinoCode.Languages.WherePasses(LanguageSpec.Python3).Any();
  }

  #endregion

  #region Static Options

  /// <summary>Command identifier.</summary>
  public const string IdResetRuntime = "editor.resetCPythonRuntime";

  #endregion
}
