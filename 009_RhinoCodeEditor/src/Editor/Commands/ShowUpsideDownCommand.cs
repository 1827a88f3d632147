/*
 * Shows or hides the editor's status panel by toggling it through rce. The command's highlight is
 * set from the state the toggle returns.
 */
using System.Threading.Tasks;

using Rhino.UI;

using RhinoCodeEditor.Attributes;

namespace RhinoCodeEditor.Editor.Commands;

/// <summary>
/// Show or Hide editor's status tray panel.
/// </summary>
[CommandId(IdShowUpsideDown)]
internal sealed class ShowUpsideDownCommand : WithEditorReadyNotEmbeddedCommand
{
  #region Command Build

  /// <inheritdoc cref="ShowUpsideDownCommand"/>
  public ShowUpsideDownCommand()
  {
    Title = LOC.STR("Show Editor Status");
    Description = LOC.STR("Show editor status panel with information about editor and loaded languages");
  }

  #endregion

  #region Command Actions

  /// <inheritdoc/>
  public override Task ExecuteWith(RCE rce)
  {
    // Highlighted is set only here from the toggle's return value. With no UpdateOptions override,
    // it is not re-synced from options later.
    Highlighted = rce.ToggleUpsideDown();

    return Task.CompletedTask;
  }

  #endregion

  #region Static Options

  /// <summary>Command identifier.</summary>
  public const string IdShowUpsideDown = "editor.showUpsideDown";

  #endregion
}
