/*
 * Answers a paused debug session with DebugAction.StepOver through rcd.RespondWith, the same value
 * RCDDebugControls returns when its StepOver prompt option is picked.
 */
using Eto.Forms;
using RhinoCodeEditor.Attributes;
using Rhino.Runtime.Code.Execution.Debugging;
using Rhino.UI;

namespace RhinoCodeEditor.Debugger.Commands
{
  [CommandId("rhinocode.debugger.stepOver", null, Keys.F10, false, true)]
  class DebugStepOverCommand : WithDebuggerPausedCommand
  {
    public DebugStepOverCommand()
    {
      Title = Localization.LocalizeString("Step Over", 23);
      Description = Localization.LocalizeString("Step over next instruction", 24);
    }
    public override void ExecuteWith(RCD rcd)
    {
      rcd.RespondWith(DebugAction.StepOver);
    }
  }
}
