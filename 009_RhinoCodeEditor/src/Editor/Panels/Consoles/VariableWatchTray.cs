using Rhino.UI;
using RhinoCodeEditor.Debugger.Views;

namespace RhinoCodeEditor.Editor.Panels.Consoles;

/// <summary>
/// Debugger tray of the watch expressions of the active code and their values.
/// </summary>
internal sealed class VariableWatchTray : BaseConsoleDebuggerTray<VariableWatchView>
{
  public override ConsoleTray TrayType => ConsoleTray.Watch;

  public VariableWatchTray(ICommands cmds, CodeEditorLaunchOptions options)
    : base(cmds, Localization.LocalizeString("Variable Watch", 388), options, false)
  {
  }
}
