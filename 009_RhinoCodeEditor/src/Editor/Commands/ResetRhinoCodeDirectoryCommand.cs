/*
 * Clears the stored "RootPath" plugin setting, which resets the scripting root to its default
 * after a restart. ExecuteWith writes null under that key, then triggers RhinoCodeSettingsChanged
 * so commands scoped to that event recompute their state, and asks the user to restart.
 * UpdateState enables the command when the active directory differs from the default or when a
 * RootPath string can be read. Without settings, ExecuteWith does nothing.
 */
using Rhino;
using Rhino.Runtime.Code;

using RhinoCodeEditor.Attributes;

using System.Threading.Tasks;

namespace RhinoCodeEditor.Editor.Commands;

/// <summary>
/// Reset RhinoCode path to default.
/// </summary>
[CommandId(IdResetRootPath)]
internal sealed class ResetRhinoCodeDirectoryCommand : WithRhinoCodePluginCommand
{
  #region Command Build

  /// <inheritdoc/>
  public override StateScope StateScope { get; protected set; } =
    StateScope.CurrentStateChange |
    StateScope.RhinoCodeSettingsChanged;

  /// <inheritdoc cref="ResetRhinoCodeDirectoryCommand"/>
  public ResetRhinoCodeDirectoryCommand()
  {
    Title = Rhino.UI.Localization.LocalizeString("Reset Scripting Root Path (.rhinocode)", 236);
    Description = Rhino.UI.Localization.LocalizeString("Resets path back to default", 400);
  }

  #endregion

  #region Command Actions

  /// <inheritdoc/>
  public override Task ExecuteWith(RCE rce)
  {
    PersistentSettings settings = GetSettings();

    if (settings is not null)
    {
      // "RootPath" is the same key SetRhinoCodeDirectoryCommand writes, so the two commands must
      // keep this string in step.
      settings.SetString("RootPath", null);

      // Firing RhinoCodeSettingsChanged makes this command and any others listening to that scope
      // run their state update again.
      rce.ActiveState.Trigger(StateScope.RhinoCodeSettingsChanged);
      rce.ShowInfo("Scripting root changed. Restart Rhino");
    }

    return Task.CompletedTask;
  }

  /// <inheritdoc/>
  public override void UpdateState(RCE rce)
  {
    base.UpdateState(rce);

    bool hasChanged = RhinoCode.Directory != RhinoCode.DefaultDirectory;
    // When GetSettings returns null the null-conditional yields null, and ?? false turns that into
    // "no setting".
    bool hasSetting = GetSettings()?.TryGetString("RootPath", out string rootPath) ?? false;

    // Either condition keeps the command available, provided the base check allows it.
    Enabled &= hasChanged || hasSetting;
  }

  #endregion

  #region Static Options

  /// <summary>Command identifier.</summary>
  public const string IdResetRootPath = "editor.resetRhinoCodeRootPath";

  #endregion
}
