// Stands in for the scripting runtime's profiler: it time-stamps every frame a profiled code traces, run by run, and hands the results to its queries.
using System;
using System.Diagnostics;
using Rhino.Runtime.Code.Execution.Profiling.Measures;

namespace Rhino.Runtime.Code.Execution.Profiling
{
  public sealed class Profiler : IProfiler
  {
    readonly Stopwatch m_watch = new Stopwatch();
    RunId m_run = RunId.Zero;
    ContextIdentity m_context = ContextIdentity.Unknown;
    SourceId m_source;

    public QueryCollection Queries { get; } = new QueryCollection();
    public ProfilerResults Results { get; } = new ProfilerResults();

    public event Action<Guid, IExecTracer> Attached;
    public event Action<IExecTracer> Detached;
    public event Action<Guid, IProfiler> Connected;
    public event Action<IProfiler> Updated;
    public event Action<IProfiler> Disconnected;
    public event Action<IProfiler> Resetted;

    /// <summary>A profiled run of the code begins: a new run is counted and its clock starts.</summary>
    internal void Connect(Code code, ContextIdentity context)
    {
      m_run = (RunId)(Results.GetRunCount() + 1);
      m_context = context ?? ContextIdentity.Unknown;
      string text = code.Text;
      m_source = new SourceId(code.Uri, new SourceSize((text ?? string.Empty).Split('\n').Length));
      Results.BeginRun(m_context);
      m_watch.Restart();
      Attached?.Invoke(code.Id, this);
      Connected?.Invoke(code.Id, this);
    }

    internal void Disconnect()
    {
      m_watch.Stop();
      Queries.Compute(Results);
      Detached?.Invoke(this);
      Updated?.Invoke(this);
      Disconnected?.Invoke(this);
    }

    public void Trace(ExecFrame frame)
    {
      var source = frame.Uri == m_source.Uri ? m_source : new SourceId(frame.Uri, new SourceSize(frame.LineNumber));
      Results.Add(new QueryEntry(m_run, new ContextId(m_context), source, new SourceLine(frame.LineNumber), frame.Event, TimeStamp.FromTicks(m_watch.Elapsed.Ticks)));
    }

    public void TraceCatch(Guid id, Uri uri, Exception exception) { }

    /// <summary>Drops the results of every run; the queries stay.</summary>
    public void Reset()
    {
      Results.Clear();
      Queries.Compute(Results);
      Resetted?.Invoke(this);
    }
  }
}
