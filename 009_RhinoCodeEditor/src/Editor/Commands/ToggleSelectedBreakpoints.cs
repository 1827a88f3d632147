/*
 * Command that flips the breakpoint selected in the console's breakpoints tray between active and
 * inactive, using the active code's debug controls. It is enabled only when something is selected
 * and the active code has debug controls with breakpoints.
 */
using System;
using System.Linq;

using Rhino.Runtime.Code.Execution.Debugging;
using Rhino.Runtime.Code.Languages;

using RhinoCodeEditor.Attributes;
using RhinoCodeEditor.Editor.Panels;
using RhinoCodeEditor.Editor.Languages;

namespace RhinoCodeEditor.Editor.Commands
{
  [CommandId("editor.toggleSelectedBreakpoints")]
  sealed class ToggleSelectedBreakpointsCommand : WithCodeCommand
  {
    /// <summary>
    /// Adds breakpoint changes to the editor scope, so the command's state is tied to breakpoint
    /// edits as well as editor changes.
    /// </summary>
    public override StateScope StateScope { get; protected set; } = StateScope.AnyEditor
                                                   | StateScope.CodeDebuggerBreakpointsChange;

    public ToggleSelectedBreakpointsCommand()
    {
      Title = "Toggle Selected Breakpoints".Localize();
      Description = "Toggle selected breakpoints".Localize();
    }

    public override async Task ExecuteWith(RCE rce)
    {
      // All three conditions must hold. With no selection, no active code, or code without debug
      // controls, execution does nothing.
      if (rce.Console.Breakpoints.SelectedBreakpoint is { } breakpoint
        && rce.ActiveState?.ActiveCode.Code is { } code
        && code.HasDebugControls)
      {
        // The toggle goes through the code's breakpoint collection rather than the breakpoint
        // itself, so activation is recorded where the debugger reads it.
        var debugControls = code.DebugControls;

        // toggle
        if (breakpoint.IsActive)
          debugControls.Breakpoints.Deactivate(breakpoint);
        else
          debugControls.Breakpoints.Activate(breakpoint);
      }
    }

    public override void UpdateState(RCE rce)
    {
      if (rce.Console.Breakpoints.SelectedBreakpoint is not null
        && rce.ActiveState.ActiveCode?.Code is { } code)
      {
        // Requires debug controls and at least one entry from WhereBreaks for this code. A
        // selection alone is not enough.
        Enabled = code.HasDebugControls
          && code.DebugControls.Breakpoints.WhereBreaks(code).Any();
      }
      else
      {
        Enabled = false;
      }
    }
  }
}
