/*
 * Two commands act on the breakpoints of the editor's active code through its DebugControls, and
 * only when that code has debug controls. Clearing empties the breakpoint collection. Toggling
 * asks AreActive and switches to the opposite state. Both enable themselves only when WhereBreaks
 * yields at least one breakpoint for the active code, so they turn off once its breakpoints are
 * gone.
 */
using System.Linq;

using Eto.Forms;

using RhinoCodeEditor.Attributes;

using RCDClearBreakpointsCommand = RhinoCodeEditor.Debugger.Commands.ClearBreakpointsCommand;
using RCDToggleBreakpointsCommand = RhinoCodeEditor.Debugger.Commands.ToggleBreakpointsCommand;

namespace RhinoCodeEditor.Editor.Commands
{
	/// <summary>
	/// The debugger's remove-all-breakpoints command on the editor's active code, for the console's
	/// breakpoints tray.
	/// </summary>
	[CommandId("rhinocode.editor.clearBreakpoints", null, Keys.None, true, true)]
	class ClearBreakpointsCommand : WithRCDCommand<RCDClearBreakpointsCommand>
	{
		public override StateScope StateScope { get; protected set; } = StateScope.AnyEditor | StateScope.CodeDebuggerBreakpointsChange;

		public override async Task ExecuteWith(RCE rce)
		{
			// The property pattern covers both a missing active code and a code without debug
			// controls; in either case nothing is cleared.
			if (rce.ActiveState.ActiveCode?.Code is { HasDebugControls: true } code)
				code.DebugControls.Breakpoints.Clear();
		}

		public override void UpdateState(RCE rce)
		{
			Enabled = rce.ActiveState.ActiveCode?.Code is { HasDebugControls: true } code
				&& code.DebugControls.Breakpoints.WhereBreaks(code).Any();
		}
	}

	/// <summary>
	/// The debugger's toggle-breakpoints command on the editor's active code: activates its
	/// breakpoints, or deactivates them when they are active.
	/// </summary>
	[CommandId("rhinocode.editor.toggleBreakpoints")]
	class ToggleBreakpointsCommand : WithRCDCommand<RCDToggleBreakpointsCommand>
	{
		public override StateScope StateScope { get; protected set; } = StateScope.AnyEditor | StateScope.CodeDebuggerBreakpointsChange;

		public override async Task ExecuteWith(RCE rce)
		{
			if (rce.ActiveState.ActiveCode?.Code is { HasDebugControls: true } code)
			{
				// Example: breakpoints currently active, so AreActive is true and they are
				// deactivated; a second run finds them inactive and activates them again.
				if (code.DebugControls.Breakpoints.AreActive(code))
					code.DebugControls.Breakpoints.Deactivate(code);
				else
					code.DebugControls.Breakpoints.Activate(code);
			}
		}

		public override void UpdateState(RCE rce)
		{
			// The same test as the clear command, so toggling is offered only when there is at
			// least one breakpoint for this code.
			Enabled = rce.ActiveState.ActiveCode?.Code is { HasDebugControls: true } code
				&& code.DebugControls.Breakpoints.WhereBreaks(code).Any();
		}
	}
}
