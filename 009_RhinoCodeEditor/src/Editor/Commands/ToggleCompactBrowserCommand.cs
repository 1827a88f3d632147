/*
 * Flips the CompactBrowser layout option and mirrors it in the command's Highlighted flag. Its
 * OptionsScope ties it to layout options, and UpdateOptions reads the flag back from
 * rce.ActiveOptions.
 */
using System.Threading.Tasks;

using RhinoCodeEditor.Attributes;

namespace RhinoCodeEditor.Editor.Commands;

/// <summary>
/// Toggle compact browser option.
/// </summary>
[CommandId(IdToggleCompactBrowser)]
internal sealed class ToggleCompactBrowserCommand : WithEditorReadyEmbeddedCommand
{
  #region Command Build

  /// <inheritdoc/>
  public override OptionsScope OptionsScope { get; protected set; } =
    OptionsScope.LayoutOptions;

  /// <inheritdoc cref="ToggleCompactBrowserCommand"/>
  public ToggleCompactBrowserCommand()
  {
    Title = Rhino.UI.Localization.LocalizeString("Toggle Compact Browser", 425);
    Description = Rhino.UI.Localization.LocalizeString(
      "Toggle moving the browser selector tabs to status tray area", 426);
  }

  #endregion

  #region Command Actions

  /// <inheritdoc/>
  public override Task ExecuteWith(RCE rce)
  {
    // Inverts the current value, so two runs restore the original layout.
    rce.ActiveOptions.CompactBrowser = !rce.ActiveOptions.CompactBrowser;

    // Called directly so the highlight matches the new value at once, without depending on any
    // later options notification.
    UpdateOptions(rce);

    return Task.CompletedTask;
  }

  /// <inheritdoc/>
  public override void UpdateOptions(RCE rce)
  {
    Highlighted = rce.ActiveOptions.CompactBrowser;
  }

  #endregion

  #region Static Options

  /// <summary>Command identifier.</summary>
  public const string IdToggleCompactBrowser = "editor.toggleCompactBrowser";

  #endregion
}
