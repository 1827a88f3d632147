/*
 * Errors console tray whose row icon id is the ID of the command that toggles the errors tray; its
 * header is a localized string.
 */
using System.Diagnostics.CodeAnalysis;
using RhinoCodeEditor.Editor.Commands;

namespace RhinoCodeEditor.Editor.Panels.Consoles;

[SuppressMessage("Style", "IDE0060:Remove unused parameter")]
internal class ErrorsTray : BaseConsoleMessageTray
{
  public override ConsoleTray TrayType => ConsoleTray.Errors;
  public override string TrayItemIconId { get; }

  public ErrorsTray(RCECommands cmds)
    : base(cmds, Rhino.UI.Localization.LocalizeString("Errors", 391)) 
    => TrayItemIconId = cmds.Find<ToggleErrorsTrayCommand>().ID;
}
