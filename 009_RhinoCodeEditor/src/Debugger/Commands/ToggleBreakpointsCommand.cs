/*
 * Toggles breakpoints through the RCD. It is enabled only when the active code has debug controls
 * and WhereBreaks yields at least one breakpoint for that code.
 */
namespace RhinoCodeEditor.Debugger.Commands
{
  using System.Linq;
  using Attributes;
  using Rhino.Runtime.Code.Execution.Debugging;
  using Rhino.UI;

  [CommandId("rhinocode.debugger.toggleBreakpoints")]
  class ToggleBreakpointsCommand : DebuggerCommand
  {
    public ToggleBreakpointsCommand()
    {
      Title = Localization.LocalizeString("Toggle Breakpoints", 37);
      Description = Localization.LocalizeString("Toggle breakpoints", 38);
    }
    /// <inheritdoc />
    public override void ExecuteWith(RCD rcd)
    {
      // The whole toggle is handed to RCD.ToggleBreakpoints, so this command keeps no breakpoint
      // state itself.
      rcd.ToggleBreakpoints();
    }

    /// <inheritdoc />
    public override void UpdateState(RCD rcd)
    {
      var code = rcd.ActiveCode?.Code;
      if (code != null)
        Enabled =
          code.HasDebugControls &&
          code.DebugControls.Breakpoints.WhereBreaks(code).Any();
    }
  }
}
