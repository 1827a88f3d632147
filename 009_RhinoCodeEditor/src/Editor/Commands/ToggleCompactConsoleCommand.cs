/*
 * Flips the CompactConsole layout option and mirrors it in the command's Highlighted flag. The
 * command is tied to layout options, and UpdateOptions reads the stored value back from
 * rce.ActiveOptions.
 */
using System.Threading.Tasks;

using RhinoCodeEditor.Attributes;

namespace RhinoCodeEditor.Editor.Commands;

/// <summary>
/// Toggle compact console option.
/// </summary>
[CommandId(IdToggleCompactConsole)]
internal sealed class ToggleCompactConsoleCommand : WithEditorReadyEmbeddedCommand
{
  #region Command Build

  /// <inheritdoc/>
  public override OptionsScope OptionsScope { get; protected set; } =
    OptionsScope.LayoutOptions;

  /// <inheritdoc cref="ToggleCompactConsoleCommand"/>
  public ToggleCompactConsoleCommand()
  {
    Title = Rhino.UI.Localization.LocalizeString("Toggle Compact Console", 428);
    Description = Rhino.UI.Localization.LocalizeString(
      "Toggle moving the console selector tabs to status tray area", 429);
  }

  #endregion

  #region Command Actions

  /// <inheritdoc/>
  public override Task ExecuteWith(RCE rce)
  {
    // Inverts the current value, so running the command twice returns the console tabs to where
    // they were.
    rce.ActiveOptions.CompactConsole = !rce.ActiveOptions.CompactConsole;

    // Updates the highlight immediately after the flip so the command's visual state matches the
    // option it just changed.
    UpdateOptions(rce);

    return Task.CompletedTask;
  }

  /// <inheritdoc/>
  public override void UpdateOptions(RCE rce)
  {
    Highlighted = rce.ActiveOptions.CompactConsole;
  }

  #endregion

  #region Static Options

  /// <summary>Command identifier.</summary>
  public const string IdToggleCompactConsole = "editor.toggleCompactConsole";

  #endregion
}
