/*
 * Resumes a paused debug session by answering with DebugAction.Proceed through rcd.RespondWith,
 * the same value RCDDebugControls returns for its Continue prompt option.
 */
using Eto.Forms;
using RhinoCodeEditor.Attributes;
using Rhino.Runtime.Code.Execution.Debugging;
using Rhino.UI;

namespace RhinoCodeEditor.Debugger.Commands
{
  [CommandId("rhinocode.debugger.continue", null, Keys.F5, false, true)]
  class DebugContinueCommand : WithDebuggerPausedCommand
  {
    public DebugContinueCommand()
    {
      Title = Localization.LocalizeString("Continue", 17);
      Description = Localization.LocalizeString("Continue debugging", 18);
    }
    public override void ExecuteWith(RCD rcd)
    {
      rcd.RespondWith(DebugAction.Proceed);
    }
  }
}
