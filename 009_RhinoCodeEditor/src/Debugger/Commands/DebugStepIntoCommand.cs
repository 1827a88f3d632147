/*
 * Answers a paused debug session with DebugAction.StepIn through rcd.RespondWith, the same value
 * RCDDebugControls returns when its StepIn prompt option is picked.
 */
using Eto.Forms;
using RhinoCodeEditor.Attributes;
using Rhino.Runtime.Code.Execution.Debugging;
using Rhino.UI;

namespace RhinoCodeEditor.Debugger.Commands
{
  [CommandId("rhinocode.debugger.stepInto", null, Keys.F11, false, true)]
  class DebugStepIntoCommand : WithDebuggerPausedCommand
  {
    public DebugStepIntoCommand()
    {
      Title = Localization.LocalizeString("Step Into", 19);
      Description = Localization.LocalizeString("Step into function/method call", 20);
    }
    public override void ExecuteWith(RCD rcd)
    {
      rcd.RespondWith(DebugAction.StepIn);
    }
  }
}
