/*
 * Lists the breakpoints of one code as rows of Active (yes or no) and Location. Each row is tagged
 * with its breakpoint, so the selected row maps back to the breakpoint passed to
 * BreakpointSelectionChanged.
 */
using Rhino.Runtime.Code.Execution.Debugging;

namespace RhinoCodeEditor.Debugger.Views;

/// <summary>
/// The breakpoints of a code: whether each is active, and where it is.
/// </summary>
class BreakpointsView : DebuggerView
{
    public event BreakpointsViewBreakpointSelectionChanged BreakpointSelectionChanged;

    public BreakpointsView() : base("Active", "Location") { }

    public DebugBreakpoint SelectedBreakpoint => SelectedRow?.Tag as DebugBreakpoint;

    public void SetBreakpoints(IDebugControls controls, Code code)
    {
        // Without debug controls there are no breakpoints to show, so the rows are emptied.
        if (controls is null)
        {
            Clear();
            return;
        }

        ShowRows(controls.Breakpoints.WhereBreaks(code).Select(b => new TreeGridItem(b.IsActive ? "yes" : "no", b.ToString()) { Tag = b }));
    }

    public override void View(Code code, IDebugControls controls) => SetBreakpoints(controls, code);

    protected override void OnSelectionChanged() => BreakpointSelectionChanged?.Invoke(SelectedBreakpoint);
}
