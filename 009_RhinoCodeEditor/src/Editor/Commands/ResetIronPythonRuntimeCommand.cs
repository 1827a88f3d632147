/*
 * Resets the deployed runtime of the latest IronPython 2 language and tells the user to restart
 * Rhino. It follows the same query, try, log and notify sequence as the Python 3 reset command.
 * Its IdResetRuntime constant has the same name as that command's but is scoped to this class, so
 * each CommandId attribute resolves to its own class's value. UpdateState enables the command only
 * while an IronPython 2 language is registered.
 */
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Languages;

using RhinoCodeEditor.Attributes;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace RhinoCodeEditor.Editor.Commands;

/// <summary>
/// Reset python 2 engine.
/// </summary>
[CommandId(IdResetRuntime)]
internal sealed class ResetIronPythonRuntimeCommand : WithLanguageRuntimeCommand
{
  #region Command Build

  /// <inheritdoc/>
  public override StateScope StateScope { get; protected set; } =
    StateScope.CurrentStateChange |
    StateScope.LanguagesReadyChanged;

  /// <inheritdoc cref="ResetIronPythonRuntimeCommand"/>
  public ResetIronPythonRuntimeCommand()
  {
    Title = Rhino.UI.Localization.LocalizeString("Reset IronPython Runtime", 534);
    Description = Rhino.UI.Localization.LocalizeString(
      "Resets IronPython 2 runtime deployed under .rhinocode directory. This purges all installed python modules and creates a fresh runtime deployment. Requires restarting Rhino", 577);
  }

  #endregion

  #region Command Actions

  /// <inheritdoc/>
  public override Task ExecuteWith(RCE rce)
  {
    ILanguage ironPython = RhinoCode.Languages.QueryLatest(LanguageSpec.IronPython2);

    // Without an IronPython 2 language nothing is reset and no message appears.
    if (ironPython is not null)
    {
      try
      {
        // Reset purges the runtime deployment. The warning prompt that follows asks for a restart
        // because the new deployment is not in use until then.
        ironPython.Runtime.Reset();

        RhinoCode.Logger.Info($"Successfully reset {ironPython} runtime");
        rce.PromptWarningMessage(Rhino.UI.Localization.LocalizeString("Successfully Reset Python 2. Restart Rhino!", 583));
      }
      catch (Exception error)
      {
        // The exception is logged in full, and the user sees only the localized notice.
        RhinoCode.Logger.Error($"Error resetting {ironPython} runtime | {error}");
        rce.NotifyError(Rhino.UI.Localization.LocalizeString("Error Resetting Python 2", 584));
      }
    }

    return Task.CompletedTask;
  }

  /// <inheritdoc/>
  public override void UpdateState(RCE rce)
  {
    base.UpdateState(rce);
    // The &= means the base check can still disable the command even when IronPython 2 is present.
    Enabled &= RhinoCode.Languages.WherePasses(LanguageSpec.IronPython2).Any();
  }

  #endregion

  #region Static Options

  /// <summary>Command identifier.</summary>
  public const string IdResetRuntime = "editor.resetIronPythonRuntime";

  #endregion
}
