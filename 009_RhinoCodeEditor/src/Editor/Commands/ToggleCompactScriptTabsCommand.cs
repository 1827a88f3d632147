/*
 * Flips the CompactTabs layout option and mirrors it in the command's Highlighted flag. The
 * description says this controls whether script tabs appear only when more than one script is
 * open. UpdateOptions reads the stored value back from rce.ActiveOptions and is tied to layout
 * option changes.
 */
using System.Threading.Tasks;

using RhinoCodeEditor.Attributes;

namespace RhinoCodeEditor.Editor.Commands;

/// <summary>
/// Toggle compact script tabs option.
/// </summary>
[CommandId(IdToggleCompactScriptTabs)]
internal sealed class ToggleCompactScriptTabsCommand : WithEditorReadyEmbeddedCommand
{
  #region Command Build

  /// <inheritdoc/>
  public override OptionsScope OptionsScope { get; protected set; } =
    OptionsScope.LayoutOptions;

  /// <inheritdoc cref="ToggleCompactScriptTabsCommand"/>
  public ToggleCompactScriptTabsCommand()
  {
    Title = Rhino.UI.Localization.LocalizeString("Toggle Compact Script Tabs", 438);
    Description = Rhino.UI.Localization.LocalizeString("Toggle only showing script tabs when" +
      " there is more than one script open", 439);
  }

  #endregion

  #region Command Actions

  /// <inheritdoc/>
  public override Task ExecuteWith(RCE rce)
  {
    // Inverts the current value, so a second run returns the tabs to their previous behaviour.
    rce.ActiveOptions.CompactTabs = !rce.ActiveOptions.CompactTabs;

    // Refreshes the highlight right after the flip so it matches the option without waiting for
    // another options update.
    UpdateOptions(rce);

    return Task.CompletedTask;
  }

  /// <inheritdoc/>
  public override void UpdateOptions(RCE rce)
  {
    Highlighted = rce.ActiveOptions.CompactTabs;
  }

  #endregion

  #region Static Options

  /// <summary>Command identifier.</summary>
  public const string IdToggleCompactScriptTabs = "editor.toggleCompactScriptTabs";

  #endregion
}
