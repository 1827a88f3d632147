/*
 * Command that toggles the console's watch tray, relying entirely on ConsoleDebugTrayToggleCommand
 * given ConsoleTray.Watch.
 */
using RhinoCodeEditor.Attributes;
using RhinoCodeEditor.Editor.Panels;

namespace RhinoCodeEditor.Editor.Commands
{
  [CommandId("editor.toggleVariableWatchTray")]
  sealed class ToggleDebuggerVariableWatchTrayCommand : ConsoleDebugTrayToggleCommand
  {
    public ToggleDebuggerVariableWatchTrayCommand()
      : base(ConsoleTray.Watch)
    {
      Title = "Toggle Watch Tray".Localize();
      Description = "Toggle watch tray".Localize();
    }
  }
}
