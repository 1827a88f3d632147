/*
 * Reloads the runtime of the latest IronPython 2 language, as the description says, so imported
 * modules are loaded again. ExecuteWith calls Runtime.Reload on that language, then logs and shows
 * a short info message. If anything throws, the full error goes to the log and the user sees only
 * a localized error notice. If no such language exists, nothing happens. UpdateState enables the
 * command only while an IronPython 2 language is registered, re-checked on state and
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
/// Reload Python2 engine.
/// </summary>
[CommandId(IdReloadIronPythonEngine)]
internal sealed class ReloadIronPythonEngineCommand : WithLanguageRuntimeCommand
{
  #region Command Build

  /// <inheritdoc/>
  public override StateScope StateScope { get; protected set; } =
    StateScope.CurrentStateChange |
    StateScope.LanguagesReadyChanged;

  /// <inheritdoc cref="ReloadIronPythonEngineCommand"/>
  public ReloadIronPythonEngineCommand()
  {
    Title = Rhino.UI.Localization.LocalizeString("Reload Python 2 (IronPython) Engine", 370);
    Description = Rhino.UI.Localization.LocalizeString(
      "Reloads IronPython 2 engine. This attempts to reload all imported python modules. Use this when creating and testing a python module.", 371);
  }

  #endregion

  #region Command Actions

  /// <inheritdoc/>
  public override Task ExecuteWith(RCE rce)
  {
    ILanguage language = RhinoCode.Languages.QueryLatest(LanguageSpec.IronPython2);

    // QueryLatest yields null when no IronPython 2 language is registered; the command then
    // completes without a message.
    if (language is not null)
    {
      try
      {
        // The success log and info message sit inside the try, so they are skipped when Reload
        // throws.
        language.Runtime.Reload();

        RhinoCode.Logger.Info($"Successfully reloaded {language} engine");
        rce.ShowInfo(Rhino.UI.Localization.LocalizeString("Successfully Reloaded Python 2", 372));
      }
      catch (Exception error)
      {
        // The exception's full text goes only to the log; the notification shown to the user stays
        // short and localized.
        RhinoCode.Logger.Error($"Error reloading {language} engine | {error}");
        rce.NotifyError(Rhino.UI.Localization.LocalizeString("Error Reloading Python 2", 373));
      }
    }

    return Task.CompletedTask;
  }

  /// <inheritdoc/>
  public override void UpdateState(RCE rce)
  {
    base.UpdateState(rce);

    // Combined with &= so a base-class disablement is not overridden by the presence of an
    // IronPython 2 language.
    Enabled &= RhinoCode.Languages.WherePasses(LanguageSpec.IronPython2).Any();
  }

  #endregion

  #region Static Options

  /// <summary>Command identifier.</summary>
  public const string IdReloadIronPythonEngine = "editor.reloadIronPythonEngine";

  #endregion
}
