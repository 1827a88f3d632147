// Stands in for the scripting runtime's profiler: a tracer a code runs under to measure it, with its queries, the results of its runs and the notices of its runs.
using System;

namespace Rhino.Runtime.Code.Execution.Profiling
{
  public interface IProfiler : IExecTracer
  {
    QueryCollection Queries { get; }
    ProfilerResults Results { get; }

    event Action<Guid, IExecTracer> Attached;
    event Action<IExecTracer> Detached;
    event Action<Guid, IProfiler> Connected;
    event Action<IProfiler> Updated;
    event Action<IProfiler> Disconnected;
    event Action<IProfiler> Resetted;

    void Reset();
  }
}
