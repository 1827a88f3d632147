// Stands in for the scripting runtime's answer to a paused debug run: how the paused code goes on.
namespace Rhino.Runtime.Code.Execution.Debugging
{
  public enum DebugAction
  {
    None,
    Pause,
    Proceed,
    Continue = Proceed,
    StepOver,
    StepIn,
    StepOut,
    RunToEnd,
    Stop,
    Stopped = Stop,
  }
}
