/*
 * Handler type for a change of selected breakpoint in the breakpoints view.
 */
using Rhino.Runtime.Code.Execution.Debugging;
using RhinoCodeEditor.Controls;

namespace RhinoCodeEditor.Debugger.Views;

delegate void BreakpointsViewBreakpointSelectionChanged(DebugBreakpoint breakpoint);
