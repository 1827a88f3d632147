// Stands in for the scripting runtime's state of debug controls: whether they debug a run, and whether the debugger let go of the run it debugged.
namespace Rhino.Runtime.Code.Execution.Debugging
{
  public enum DebugControlsState
  {
    None,
    Connected,
    Disconnected,
  }
}
