/*
 * Command that toggles the console's variables tray, relying entirely on
 * ConsoleDebugTrayToggleCommand given ConsoleTray.Variables.
 */
using RhinoCodeEditor.Attributes;
using RhinoCodeEditor.Editor.Panels;

namespace RhinoCodeEditor.Editor.Commands
{
  [CommandId("editor.toggleVariablesTray")]
  sealed class ToggleDebuggerVariablesTrayCommand : ConsoleDebugTrayToggleCommand
  {
    public ToggleDebuggerVariablesTrayCommand()
      : base(ConsoleTray.Variables)
    {
      Title = "Toggle Variables Tray".Localize();
      Description = "Toggle variables tray".Localize();
    }
  }
}
