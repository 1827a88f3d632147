/*
 * Shows or hides the main toolbar dashboard by flipping the ShowDashboard layout option, and
 * mirrors that value in Highlighted. The same option decides whether ToggleCompactDashboardCommand
 * is enabled, so hiding the dashboard disables that command when its options are next updated.
 */
using System.Threading.Tasks;

using RhinoCodeEditor.Attributes;

namespace RhinoCodeEditor.Editor.Commands;

/// <summary>
/// Show or hide RhinoCodeEditor main toolbar dashboard panel.
/// </summary>
[CommandId(IdToggleDashboard)]
internal sealed class ToggleDashboardCommand : WithEditorReadyEmbeddedCommand
{
  #region Command Build

  /// <inheritdoc/>
  public override OptionsScope OptionsScope { get; protected set; } =
    OptionsScope.LayoutOptions;

  /// <inheritdoc cref="ToggleDashboardCommand"/>
  public ToggleDashboardCommand()
  {
    Title = Rhino.UI.Localization.LocalizeString("Toggle Dashboard", 443);
    Description = Rhino.UI.Localization.LocalizeString(
      "Toggle main script editor toolbar visiblity", 444);
  }

  #endregion

  #region Command Actions

  /// <summary>
  /// Flips ShowDashboard and immediately refreshes this command's highlight through UpdateOptions;
  /// it completes synchronously.
  /// </summary>
  public override Task ExecuteWith(RCE rce)
  {
    rce.ActiveOptions.ShowDashboard = !rce.ActiveOptions.ShowDashboard;

    UpdateOptions(rce);

    return Task.CompletedTask;
  }

  /// <inheritdoc/>
  public override void UpdateOptions(RCE rce)
  {
    // Reads the option back from rce.ActiveOptions rather than tracking a local value, so the
    // highlight also stays in step with changes made elsewhere.
    Highlighted = rce.ActiveOptions.ShowDashboard;
  }

  #endregion

  #region Command Options

  /// <summary>Command identifier.</summary>
  public const string IdToggleDashboard = "editor.toggleDashboard";

  #endregion
}
