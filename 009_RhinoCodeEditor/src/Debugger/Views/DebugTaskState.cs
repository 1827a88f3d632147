using Rhino.Runtime.Code.Execution.Debugging;
using Rhino.Runtime.InteropWrappers;

namespace RhinoCodeEditor.Debugger.Views;

/// <summary>
/// Awaiting is 0, so an unset state reads as not yet run.
/// </summary>
public enum DebugTaskState
{
  /// <summary>
  /// The task was scheduled but still awaiting execution 
  /// </summary>
  Awaiting,
  Paused,
  PausedOnBreakPoint,
  CompletedErrored,
  Completed,
  Disconnected,
  Stopped
}
