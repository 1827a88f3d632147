/*
 * Answers a paused debug session with DebugAction.StepOut through rcd.RespondWith, the same value
 * RCDDebugControls returns when its StepOut prompt option is picked.
 */
using Eto.Forms;
using RhinoCodeEditor.Attributes;
using Rhino.Runtime.Code.Execution.Debugging;
using Rhino.UI;

namespace RhinoCodeEditor.Debugger.Commands
{
  [CommandId("rhinocode.debugger.stepOut", null, Keys.Shift | Keys.F11, false, true)]
  class DebugStepOutCommand : WithDebuggerPausedCommand
  {
    public DebugStepOutCommand()
    {
      Title = Localization.LocalizeString("Step Out", 21);
      Description = Localization.LocalizeString("Step out of current scope", 22);
    }
    public override void ExecuteWith(RCD rcd)
    {
      rcd.RespondWith(DebugAction.StepOut);
    }
  }
}
