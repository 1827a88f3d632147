/*
 * Ends a paused debug session by answering with DebugAction.Stopped through rcd.RespondWith, the
 * same value RCDDebugControls returns when its Stop prompt option is picked.
 */
using Eto.Forms;
using RhinoCodeEditor.Attributes;
using Rhino.Runtime.Code.Execution.Debugging;
using Rhino.UI;

namespace RhinoCodeEditor.Debugger.Commands
{
  [CommandId("rhinocode.debugger.stop", null, Keys.Shift | Keys.F5, false, true)]
  class DebugStopCommand : WithDebuggerPausedCommand
  {
    public DebugStopCommand()
    {
      Title = Localization.LocalizeString("Disconnect", 25);
      Description = Localization.LocalizeString("Stop and Disconnect debugger", 26);
    }
    public override void ExecuteWith(RCD rcd)
    {
      rcd.RespondWith(DebugAction.Stopped);
    }
  }
}
