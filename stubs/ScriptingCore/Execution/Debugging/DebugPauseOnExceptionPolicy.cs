// Stands in for the scripting runtime's debugger policy on exceptions: when a debugged code pauses at a thrown exception.
namespace Rhino.Runtime.Code.Execution.Debugging
{
  public enum DebugPauseOnExceptionPolicy
  {
    Never,
    Uncaught,
    All,
  }
}
