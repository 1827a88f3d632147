/*
 * Flips the CompactDashboard layout option and mirrors it in Highlighted. UpdateOptions also ties
 * enablement to ShowDashboard, so the command is unavailable while the dashboard toolbar is
 * hidden. ShowDashboard is the option ToggleDashboardCommand flips. This command reflects that
 * change only when its own UpdateOptions runs.
 */
using System.Threading.Tasks;

using RhinoCodeEditor.Attributes;

namespace RhinoCodeEditor.Editor.Commands;

/// <summary>
/// Toggle compact dashboard option.
/// </summary>
[CommandId(IdToggleCompactDashboard)]
internal sealed class ToggleCompactDashboardCommand : WithEditorReadyEmbeddedCommand
{
  #region Command Build

  /// <inheritdoc/>
  public override OptionsScope OptionsScope { get; protected set; } =
    OptionsScope.LayoutOptions;

  /// <inheritdoc cref="ToggleCompactDashboardCommand"/>
  public ToggleCompactDashboardCommand()
  {
    Title = Rhino.UI.Localization.LocalizeString("Toggle Compact Dashboard", 432);
    Description = Rhino.UI.Localization.LocalizeString(
      "Toggle using smaller icons on main toolbar", 433);
  }

  #endregion

  #region Command Actions

  /// <inheritdoc/>
  public override Task ExecuteWith(RCE rce)
  {
    // Only the compact flag changes here; ShowDashboard is left as it is.
    rce.ActiveOptions.CompactDashboard = !rce.ActiveOptions.CompactDashboard;

    UpdateOptions(rce);

    return Task.CompletedTask;
  }

  /// <inheritdoc/>
  public override void UpdateOptions(RCE rce)
  {
    // Enabled is assigned outright rather than combined with &=, so after each options update it
    // follows ShowDashboard alone.
    Enabled = rce.ActiveOptions.ShowDashboard;
    Highlighted = rce.ActiveOptions.CompactDashboard;
  }

  #endregion

  #region Static Options

  /// <summary>Command identifier.</summary>
  public const string IdToggleCompactDashboard = "editor.toggleCompactDashboard";

  #endregion
}
