// Stands in for the scripting runtime's debug controls: the breakpoints and watch expressions of a debugged code, its pause policy, and the notices of a debug run.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Runtime.Code.Diagnostics;

namespace Rhino.Runtime.Code.Execution.Debugging
{
  public interface IDebugControls : IExecTracer
  {
    DebugBreakpointSet Breakpoints { get; }
    DebugExpressionSet Expressions { get; }
    DebugResults Results { get; }
    DebugPauseOnExceptionPolicy PauseOnExceptionPolicy { get; }

    event Action<Guid, IExecTracer> Attached;
    event Action<IExecTracer> Detached;
    event Action<IDebugControls> Paused;
    event Action<IDebugControls> Continued;
    event Action<IDebugControls> SteppedOver;
    event Action<IDebugControls> SteppedIn;
    event Action<IDebugControls> SteppedOut;
    event Action<IDebugControls> Resetted;

    void SetPauseOnExceptionPolicy(DebugPauseOnExceptionPolicy policy);
    void ResetPauseOnExceptionPolicy();
    void Stop();
    void Reset();
  }

  public sealed class DebugResults
  {
    public ExecThread CurrentThread { get; } = new ExecThread();
  }

  public sealed class ExecThread
  {
    public ExecFrame CurrentFrame { get; internal set; } = ExecFrame.Empty;
  }

  public abstract class DebugBreakpoint
  {
    public bool IsActive { get; internal set; }

    protected DebugBreakpoint(bool isActive) { IsActive = isActive; }
  }

  /// <summary>A breakpoint on a line of a code.</summary>
  public sealed class CodeReferenceBreakpoint : DebugBreakpoint
  {
    public CodeReference Reference { get; internal set; }

    public CodeReferenceBreakpoint(Code code, int line, bool isActive) : base(isActive)
    {
      Reference = new CodeReference(code.Uri, line, 0);
    }
  }

  public sealed class DebugBreakpointSet
  {
    readonly List<DebugBreakpoint> m_breakpoints = new List<DebugBreakpoint>();

    public event Action<DebugBreakpointSet> Changed;

    /// <summary>Points the breakpoints of a code at the uri its storage was renamed to.</summary>
    public void UpdateReferences(Uri uri, Code code)
    {
      var moved = m_breakpoints.OfType<CodeReferenceBreakpoint>().Where(b => b.Reference.Uri == code.Uri).ToArray();
      foreach (var breakpoint in moved)
        breakpoint.Reference = new CodeReference(uri, breakpoint.Reference.Position);
      if (moved.Length > 0)
        Changed?.Invoke(this);
    }
  }

  public sealed class DebugExpressionSet
  {
    readonly List<string> m_expressions = new List<string>();

    public event Action<DebugExpressionSet> Changed;

    public IEnumerable<string> Expressions => m_expressions.ToArray();

    public void Set(IEnumerable<string> expressions)
    {
      m_expressions.Clear();
      m_expressions.AddRange(expressions);
      Changed?.Invoke(this);
    }
  }
}

// The debug controls a code gets by default sit beside the tracer interface they extend.
namespace Rhino.Runtime.Code.Execution
{
  using Rhino.Runtime.Code.Execution.Debugging;

  /// <summary>Debug controls that keep every frame traced since the last reset.</summary>
  public sealed class DebugControls : IDebugControls
  {
    const DebugPauseOnExceptionPolicy DefaultPolicy = DebugPauseOnExceptionPolicy.Never;

    readonly List<ExecFrame> m_frames = new List<ExecFrame>();

    public IReadOnlyList<ExecFrame> Frames
    {
      get { lock (m_frames) return m_frames.ToArray(); }
    }

    public DebugBreakpointSet Breakpoints { get; } = new DebugBreakpointSet();
    public DebugExpressionSet Expressions { get; } = new DebugExpressionSet();
    public DebugResults Results { get; } = new DebugResults();
    public DebugPauseOnExceptionPolicy PauseOnExceptionPolicy { get; private set; } = DefaultPolicy;

    public event Action<Guid, IExecTracer> Attached;
    public event Action<IExecTracer> Detached;
    public event Action<IDebugControls> Paused;
    public event Action<IDebugControls> Continued;
    public event Action<IDebugControls> SteppedOver;
    public event Action<IDebugControls> SteppedIn;
    public event Action<IDebugControls> SteppedOut;
    public event Action<IDebugControls> Resetted;

    public void Trace(ExecFrame frame)
    {
      lock (m_frames)
        m_frames.Add(frame);
      Results.CurrentThread.CurrentFrame = frame;
    }

    public void TraceCatch(Guid id, Uri uri, Exception exception) { }

    public void SetPauseOnExceptionPolicy(DebugPauseOnExceptionPolicy policy) => PauseOnExceptionPolicy = policy;

    public void ResetPauseOnExceptionPolicy() => PauseOnExceptionPolicy = DefaultPolicy;

    /// <summary>Ends the debug run: the frames it traced are dropped.</summary>
    public void Stop() => Reset();

    public void Reset()
    {
      lock (m_frames)
        m_frames.Clear();
      Results.CurrentThread.CurrentFrame = ExecFrame.Empty;
      Resetted?.Invoke(this);
    }
  }
}
