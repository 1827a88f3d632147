/*
 * Command that toggles the console's call stack tray. All toggling and enablement come from
 * ConsoleDebugTrayToggleCommand with ConsoleTray.CallStack.
 */
using System.Collections.Generic;

using RhinoCodeEditor.Attributes;
using RhinoCodeEditor.Editor.Panels;

namespace RhinoCodeEditor.Editor.Commands
{
  [CommandId("editor.toggleCallStackTray")]
  sealed class ToggleDebuggerCallStackTrayCommand : ConsoleDebugTrayToggleCommand
  {
    public ToggleDebuggerCallStackTrayCommand()
      : base(ConsoleTray.CallStack)
    {
      Title = "Toggle Call Stack Tray".Localize();
      Description = "Toggle call stack tray".Localize();
    }
  }
}
