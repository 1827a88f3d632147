// Stands in for the scripting runtime's profiler: a tracer a code runs under to measure it, with the notices of its runs.
using System;

namespace Rhino.Runtime.Code.Execution.Profiling
{
  public interface IProfiler : IExecTracer
  {
    event Action<Guid, IExecTracer> Attached;
    event Action<IExecTracer> Detached;
    event Action<IProfiler> Resetted;
  }
}
