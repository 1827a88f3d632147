/*
 * Warnings console tray whose row icon id is the ID of the command that toggles the warnings tray;
 * its header is a localized string.
 */
using System.Diagnostics.CodeAnalysis;
using RhinoCodeEditor.Editor.Commands;

namespace RhinoCodeEditor.Editor.Panels.Consoles;

[SuppressMessage("Style", "IDE0060:Remove unused parameter")]
internal class WarningsTray : BaseConsoleMessageTray
{
  public override ConsoleTray TrayType => ConsoleTray.Warnings;
  public override string TrayItemIconId { get; }
  public WarningsTray(RCECommands cmds) 
    : base(cmds, Rhino.UI.Localization.LocalizeString("Warnings", 396)) 
    => TrayItemIconId = cmds.Find<ToggleWarningsTrayCommand>().ID;
}
