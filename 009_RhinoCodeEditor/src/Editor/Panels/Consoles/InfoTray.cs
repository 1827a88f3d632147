/*
 * Info console tray with a localized header and a fixed icon id, InfoButton.png, which is looked
 * up in the active theme for each row.
 */
using System.Diagnostics.CodeAnalysis;

namespace RhinoCodeEditor.Editor.Panels.Consoles;

[SuppressMessage("Style", "IDE0060:Remove unused parameter")]
internal class InfoTray : BaseConsoleMessageTray
{
  public override ConsoleTray TrayType => ConsoleTray.Info;
  public override string TrayItemIconId => "InfoButton.png";

  public InfoTray(RCECommands cmds) 
    : base(cmds, Rhino.UI.Localization.LocalizeString("Info", 392)) 
  { }
}
