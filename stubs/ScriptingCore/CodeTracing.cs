// Stands in for the scripting runtime code's traced runs: debugging and profiling a code, the contexts its runs begin and end, and whether it is running.
using System;
using System.Threading.Tasks;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Execution.Debugging;
using Rhino.Runtime.Code.Execution.Profiling;

namespace Rhino.Runtime.Code
{
  public abstract partial class Code
  {
    public sealed class CodeContextEventArgs : EventArgs
    {
      public ContextIdentity Context { get; }

      public CodeContextEventArgs(ContextIdentity context) { Context = context; }
    }

    /// <summary>Whether the code is marked async ("#! async:true").</summary>
    public readonly struct AsyncCheck
    {
      readonly bool? m_isAsync;

      public AsyncCheck(bool? isAsync) { m_isAsync = isAsync; }

      public bool IsAsyncOrDefault(bool defaultValue = false) => m_isAsync ?? defaultValue;
    }

    volatile bool m_isExecuting;

    public event Action<Code, CodeContextEventArgs> ContextBegin;
    public event Action<Code, CodeContextEventArgs> ContextEnd;

    public bool IsExecuting => m_isExecuting;

    public AsyncCheck CheckAsync() => new AsyncCheck(Text.GetExecSpecs().GetAsyncOrDefault(false));

    public void Debug(DebugContext context) => Traced(context, DebugControls, () => RunWith(context, DebugControls));

    public Task DebugAsync(DebugContext context) => TracedAsync(context, DebugControls, () => RunWithAsync(context, DebugControls));

    public void Profile(ProfileContext context) => Traced(context, Profiler, () => RunWith(context, Profiler));

    public Task ProfileAsync(ProfileContext context) => TracedAsync(context, Profiler, () => RunWithAsync(context, Profiler));

    void Traced(RunContext context, IExecTracer tracer, Action run)
    {
      Connect(context, tracer);
      try { run(); }
      finally { Disconnect(tracer); }
    }

    async Task TracedAsync(RunContext context, IExecTracer tracer, Func<Task> run)
    {
      Connect(context, tracer);
      try { await run(); }
      finally { Disconnect(tracer); }
    }

    void Connect(RunContext context, IExecTracer tracer)
    {
      var identity = context.Identity ?? new ContextIdentity(context.Name);
      switch (tracer)
      {
        case DebugControls controls: controls.Connect(Id, identity); break;
        case Execution.Profiling.Profiler profiler: profiler.Connect(this, identity); break;
      }
    }

    static void Disconnect(IExecTracer tracer)
    {
      switch (tracer)
      {
        case DebugControls controls: controls.Disconnect(); break;
        case Execution.Profiling.Profiler profiler: profiler.Disconnect(); break;
      }
    }

    void OnRunBegin(RunContext context)
    {
      m_isExecuting = true;
      ContextBegin?.Invoke(this, new CodeContextEventArgs(context.Identity ?? new ContextIdentity(context.Name)));
    }

    void OnRunEnd(RunContext context)
    {
      m_isExecuting = false;
      ContextEnd?.Invoke(this, new CodeContextEventArgs(context.Identity ?? new ContextIdentity(context.Name)));
    }
  }
}
