/*
 * Debugger command that removes every breakpoint through rcd.ClearBreakpoints, enabled when the
 * active code has debug controls holding at least one breakpoint that WhereBreaks keeps for that
 * code.
 */
using Eto.Forms;
using RhinoCodeEditor.Attributes;
using Rhino.UI;
using System.Linq;

namespace RhinoCodeEditor.Debugger.Commands
{
  [CommandId("rhinocode.debugger.clearBreakpoints", null, Keys.None, true, true)]
  class ClearBreakpointsCommand : DebuggerCommand
  {
    public ClearBreakpointsCommand()
    {
      Title = Localization.LocalizeString("Remove All Breakpoints", 9);
      Description = Localization.LocalizeString("Remove all breakpoints", 10);
    }

    public override void ExecuteWith(RCD rcd)
    {
      rcd.ClearBreakpoints();
    }
    public override void UpdateState(RCD rcd)
    {
      var code = rcd.ActiveCode?.Code;
      // With no active code Enabled keeps its previous value; the && short-circuit skips reading
      // DebugControls when HasDebugControls is false.
      if (code != null)
        Enabled = code.HasDebugControls && code.DebugControls.Breakpoints.WhereBreaks(code).Any();
    }
  }
}
