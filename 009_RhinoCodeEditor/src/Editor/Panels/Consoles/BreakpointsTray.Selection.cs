using Rhino.Runtime.Code.Execution.Debugging;

namespace RhinoCodeEditor.Editor.Panels.Consoles;

internal sealed partial class BreakpointsTray
{
    /// <summary>
    /// The breakpoint selected in the list, or null.
    /// </summary>
    public DebugBreakpoint SelectedBreakpoint => DebugView.SelectedBreakpoint;
}
