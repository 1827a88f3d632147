/*
 * Debugger command that resets the debugger panels through rcd.ResetControls; it can be enabled
 * only while RCD.State is Stopped.
 */
using Eto.Forms;
using RhinoCodeEditor.Attributes;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Execution.Debugging;
using Rhino.UI;

namespace RhinoCodeEditor.Debugger.Commands
{
  [CommandId("rhinocode.debugger.resetResults", null, Keys.None, true, true)]
  class ResetResultsCommand : DebuggerCommand
  {
    public ResetResultsCommand()
    {
      Title = Localization.LocalizeString("Reset Debugger", 27);
      Description = Localization.LocalizeString("Reset debugger panels", 28);
    }

    public override void ExecuteWith(RCD rcd)
    {
      rcd.ResetControls();
    }
    public override void UpdateState(RCD rcd)
    {
      base.UpdateState(rcd);
      // Starts from the base state: when not Stopped the command is disabled; when Stopped with
      // debug controls, zero recorded runs also disable it, e.g. base true with 2 runs stays
      // enabled, base true with 0 runs turns off.
      if (RCD.State == RCDState.Stopped)
      {
        var code = rcd.ActiveCode?.Code;
        if (code != null && code.HasDebugControls)
          Enabled = Enabled && code.DebugControls.Results.GetRunCount() > 0; //disable if no runs made
      }
      else
        Enabled = false;
    }
  }
}
