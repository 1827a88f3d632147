// Stand-in for the scripting runtime: what a tracer (debugger or profiler) recorded over its runs.
namespace Rhino.Runtime.Code.Execution
{
  public interface IExecTracerResults
  {
    int GetRunCount();
  }
}
