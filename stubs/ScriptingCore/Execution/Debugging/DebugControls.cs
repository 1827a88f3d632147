// Stands in for the scripting runtime's debug controls: the breakpoints and watch expressions of a debugged code, its pause policy, pausing at breakpoints and steps, and the notices of a debug run.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Rhino.Runtime.Code.Diagnostics;

namespace Rhino.Runtime.Code.Execution.Debugging
{
  public interface IDebugControls : IExecTracer
  {
    DebugBreakpointSet Breakpoints { get; }
    DebugExpressionSet Expressions { get; }
    DebugResults Results { get; }
    DebugPauseOnExceptionPolicy PauseOnExceptionPolicy { get; }
    /// <summary>Where the controls stand with the code they debug.</summary>
    DebugControlsState State { get; }

    event Action<Guid, IExecTracer> Attached;
    event Action<IExecTracer> Detached;
    event Action<Guid, IDebugControls> Connected;
    event Action<IDebugControls> Disconnected;
    event Action<IDebugControls> Stopped;
    event Action<IDebugControls> Paused;
    event Action<IDebugControls> Continued;
    event Action<IDebugControls> SteppedOver;
    event Action<IDebugControls> SteppedIn;
    event Action<IDebugControls> SteppedOut;
    event Action<IDebugControls> Resetted;

    void SetPauseOnExceptionPolicy(DebugPauseOnExceptionPolicy policy);
    void ResetPauseOnExceptionPolicy();
    void Proceed(DebugAction action);
    void Stop();
    void Reset();
  }

  /// <summary>Ends a debug run that was told to stop.</summary>
  public sealed class DebugStopException : ExecuteException
  {
    public DebugStopException() : base("Debugging stopped") { }
  }

  /// <summary>The runs a debugger saw: the frames of the paused thread and the contexts of each run.</summary>
  public sealed class DebugResults : IExecTracerResults
  {
    readonly List<ContextIdentity> m_contexts = new List<ContextIdentity>();

    public ExecThread CurrentThread { get; } = new ExecThread();

    public int GetRunCount() { lock (m_contexts) return m_contexts.Count; }

    public ContextIdentity GetLastContext() { lock (m_contexts) return m_contexts.Count > 0 ? m_contexts[m_contexts.Count - 1] : ContextIdentity.Unknown; }

    internal void BeginRun(ContextIdentity context)
    {
      lock (m_contexts)
        m_contexts.Add(context ?? ContextIdentity.Unknown);
      CurrentThread.Clear();
    }

    internal void Clear()
    {
      lock (m_contexts)
        m_contexts.Clear();
      CurrentThread.Clear();
    }
  }

  public abstract class DebugBreakpoint
  {
    public bool IsActive { get; internal set; }

    protected DebugBreakpoint(bool isActive) { IsActive = isActive; }

    /// <summary>True when a traced frame stops here.</summary>
    internal abstract bool Breaks(ExecFrame frame);
  }

  /// <summary>A breakpoint on a line of a code.</summary>
  public sealed class CodeReferenceBreakpoint : DebugBreakpoint
  {
    public CodeReference Reference { get; internal set; }

    public CodeReferenceBreakpoint(Code code, int line, bool isActive) : base(isActive)
    {
      Reference = new CodeReference(code.Uri, line, 0);
    }

    internal override bool Breaks(ExecFrame frame) => Reference.References(frame.Uri) && Reference.Position.LineNumber == frame.LineNumber;

    public override string ToString() => $"{Reference.Uri?.Segments.LastOrDefault()}:{Reference.Position.LineNumber}";
  }

  /// <summary>Breakpoints of the codes a debugger controls.</summary>
  public abstract class DebugBreakpointCollection : IEnumerable<DebugBreakpoint>
  {
    protected readonly List<DebugBreakpoint> m_breakpoints = new List<DebugBreakpoint>();

    public IEnumerator<DebugBreakpoint> GetEnumerator()
    {
      lock (m_breakpoints)
        return m_breakpoints.ToList().GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

    /// <summary>The breakpoints placed in the code.</summary>
    public IEnumerable<DebugBreakpoint> WhereBreaks(Code code)
    {
      lock (m_breakpoints)
        return m_breakpoints.OfType<CodeReferenceBreakpoint>().Where(b => b.Reference.References(code.Uri)).ToArray();
    }

    public bool AreActive(Code code) => WhereBreaks(code).Any(b => b.IsActive);

    public void Activate(Code code) => SetActive(WhereBreaks(code), true);

    public void Deactivate(Code code) => SetActive(WhereBreaks(code), false);

    public void Activate(DebugBreakpoint breakpoint) => SetActive(new[] { breakpoint }, true);

    public void Deactivate(DebugBreakpoint breakpoint) => SetActive(new[] { breakpoint }, false);

    /// <summary>Sets the breakpoints of a code to the given ones.</summary>
    public void ReplaceReferences(Code code, IEnumerable<DebugBreakpoint> breakpoints)
    {
      lock (m_breakpoints)
      {
        m_breakpoints.RemoveAll(b => b is CodeReferenceBreakpoint c && c.Reference.References(code.Uri));
        m_breakpoints.AddRange(breakpoints);
      }
      OnChanged();
    }

    public void RemoveReferences(Code code)
    {
      int removed;
      lock (m_breakpoints)
        removed = m_breakpoints.RemoveAll(b => b is CodeReferenceBreakpoint c && c.Reference.References(code.Uri));
      if (removed > 0)
        OnChanged();
    }

    public void Clear()
    {
      lock (m_breakpoints)
        m_breakpoints.Clear();
      OnChanged();
    }

    internal bool Breaks(ExecFrame frame)
    {
      lock (m_breakpoints)
        return m_breakpoints.Any(b => b.IsActive && b.Breaks(frame));
    }

    void SetActive(IEnumerable<DebugBreakpoint> breakpoints, bool active)
    {
      foreach (var breakpoint in breakpoints)
        breakpoint.IsActive = active;
      OnChanged();
    }

    protected abstract void OnChanged();
  }

  public static class DebugBreakpointExtensions
  {
    /// <summary>The breakpoints placed in the code.</summary>
    public static IEnumerable<CodeReferenceBreakpoint> WhereReferences(this IEnumerable<DebugBreakpoint> breakpoints, Code code) =>
      breakpoints.OfType<CodeReferenceBreakpoint>().Where(b => b.Reference.References(code.Uri));
  }

  public sealed class DebugBreakpointSet : DebugBreakpointCollection
  {
    public event Action<DebugBreakpointSet> Changed;

    /// <summary>Points the breakpoints of a code at the uri its storage was renamed to.</summary>
    public void UpdateReferences(Uri uri, Code code)
    {
      CodeReferenceBreakpoint[] moved;
      lock (m_breakpoints)
        moved = m_breakpoints.OfType<CodeReferenceBreakpoint>().Where(b => b.Reference.Uri == code.Uri).ToArray();
      foreach (var breakpoint in moved)
        breakpoint.Reference = new CodeReference(uri, breakpoint.Reference.Position);
      if (moved.Length > 0)
        Changed?.Invoke(this);
    }

    protected override void OnChanged() => Changed?.Invoke(this);
  }

  /// <summary>Watch expressions of the codes a debugger controls.</summary>
  public abstract class DebugExpressionCollection
  {
    protected readonly List<string> m_expressions = new List<string>();

    public IEnumerable<string> Expressions => m_expressions.ToArray();
  }

  public sealed class DebugExpressionSet : DebugExpressionCollection
  {
    public event Action<DebugExpressionSet> Changed;

    public void Set(IEnumerable<string> expressions)
    {
      m_expressions.Clear();
      m_expressions.AddRange(expressions);
      Changed?.Invoke(this);
    }
  }

  /// <summary>
  /// Debug controls that keep every frame traced since the last reset and pause a traced code at
  /// an active breakpoint and after a step; a paused code waits in <see cref="Pause"/> for the
  /// action <see cref="Proceed"/> gives.
  /// </summary>
  public class DebugControls : IDebugControls
  {
    const DebugPauseOnExceptionPolicy DefaultPolicy = DebugPauseOnExceptionPolicy.Never;

    readonly List<ExecFrame> m_frames = new List<ExecFrame>();
    readonly SemaphoreSlim m_proceeded = new SemaphoreSlim(0);
    DebugAction m_proceedAction = DebugAction.None;
    DebugAction m_stepping = DebugAction.None;
    int m_stepDepth;
    bool m_connected;
    bool m_stopping;
    volatile bool m_paused;

    public IReadOnlyList<ExecFrame> Frames
    {
      get { lock (m_frames) return m_frames.ToArray(); }
    }

    public DebugBreakpointSet Breakpoints { get; } = new DebugBreakpointSet();
    public DebugExpressionSet Expressions { get; } = new DebugExpressionSet();
    public DebugResults Results { get; } = new DebugResults();
    public DebugPauseOnExceptionPolicy PauseOnExceptionPolicy { get; private set; } = DefaultPolicy;
    public DebugControlsState State { get; private set; }

    public event Action<Guid, IExecTracer> Attached;
    public event Action<IExecTracer> Detached;
    public event Action<Guid, IDebugControls> Connected;
    public event Action<IDebugControls> Disconnected;
    public event Action<IDebugControls> Stopped;
    public event Action<IDebugControls> Paused;
    public event Action<IDebugControls> Continued;
    public event Action<IDebugControls> SteppedOver;
    public event Action<IDebugControls> SteppedIn;
    public event Action<IDebugControls> SteppedOut;
    public event Action<IDebugControls> Resetted;

    /// <summary>A debug run of the code begins: the controls connect to it.</summary>
    internal void Connect(Guid id, ContextIdentity context)
    {
      m_stepping = DebugAction.None;
      m_stopping = false;
      m_connected = true;
      State = DebugControlsState.Connected;
      Results.BeginRun(context);
      Attached?.Invoke(id, this);
      Connected?.Invoke(id, this);
    }

    /// <summary>The debug run ended.</summary>
    internal void Disconnect()
    {
      m_connected = false;
      // A run the debugger let go of (run to end) stays disconnected; any other ends idle.
      if (State != DebugControlsState.Disconnected)
        State = DebugControlsState.None;
      Detached?.Invoke(this);
      Disconnected?.Invoke(this);
    }

    public void Trace(ExecFrame frame)
    {
      frame.ContextId = Results.GetLastContext();
      lock (m_frames)
        m_frames.Add(frame);
      Results.CurrentThread.Push(frame);
      if (m_stopping)
        throw new DebugStopException();
      if (m_connected && frame.Event == ExecEvent.Step && ShouldPause(frame))
        Respond(frame, PauseAt());
    }

    public void TraceCatch(Guid id, Uri uri, Exception exception) { }

    bool ShouldPause(ExecFrame frame)
    {
      int depth = Results.CurrentThread.Depth;
      switch (m_stepping)
      {
        case DebugAction.StepIn:
          return true;
        case DebugAction.StepOver:
          return depth <= m_stepDepth || Breakpoints.Breaks(frame);
        case DebugAction.StepOut:
          return depth < m_stepDepth || Breakpoints.Breaks(frame);
        case DebugAction.RunToEnd:
          return false;
        default:
          return Breakpoints.Breaks(frame);
      }
    }

    DebugAction PauseAt()
    {
      m_paused = true;
      Paused?.Invoke(this);
      try { return Pause(); }
      finally { m_paused = false; }
    }

    void Respond(ExecFrame frame, DebugAction action)
    {
      m_stepping = action;
      m_stepDepth = Results.CurrentThread.Depth;
      switch (action)
      {
        case DebugAction.StepOver:
          SteppedOver?.Invoke(this);
          break;
        case DebugAction.StepIn:
          SteppedIn?.Invoke(this);
          break;
        case DebugAction.StepOut:
          SteppedOut?.Invoke(this);
          break;
        case DebugAction.Stop:
          Stop();
          throw new DebugStopException();
        case DebugAction.RunToEnd:
          // The debugger lets go of the run: it goes on to its end untraced by breakpoints and steps.
          State = DebugControlsState.Disconnected;
          Continued?.Invoke(this);
          break;
        default:
          m_stepping = DebugAction.None;
          Continued?.Invoke(this);
          break;
      }
    }

    /// <summary>Waits on the running code's thread for the action <see cref="Proceed"/> gives.</summary>
    public virtual DebugAction Pause()
    {
      m_proceeded.Wait();
      return m_proceedAction;
    }

    /// <summary>Answers a pause; None and Pause leave the code paused.</summary>
    public virtual void Proceed(DebugAction action)
    {
      if (action == DebugAction.None || action == DebugAction.Pause)
        return;
      m_proceedAction = action;
      m_proceeded.Release();
    }

    public void SetPauseOnExceptionPolicy(DebugPauseOnExceptionPolicy policy) => PauseOnExceptionPolicy = policy;

    public void ResetPauseOnExceptionPolicy() => PauseOnExceptionPolicy = DefaultPolicy;

    /// <summary>Ends the debug run: the code stops at its next trace.</summary>
    public void Stop()
    {
      m_stopping = m_connected;
      if (m_paused)
        Proceed(DebugAction.Stop);
      Stopped?.Invoke(this);
    }

    public void Reset()
    {
      lock (m_frames)
        m_frames.Clear();
      Results.Clear();
      Resetted?.Invoke(this);
    }
  }
}

namespace Rhino.Runtime.Code.Execution
{
  /// <summary>The thread a debugged code runs on: its frames, the latest first.</summary>
  public sealed class ExecThread
  {
    readonly List<ExecFrame> m_frames = new List<ExecFrame>();

    public ExecFrame CurrentFrame { get; internal set; } = ExecFrame.Empty;

    /// <summary>The frames of the calls the thread is in; the innermost (current) first.</summary>
    public IEnumerable<ExecFrame> Frames { get { lock (m_frames) return m_frames.AsEnumerable().Reverse().ToArray(); } }

    /// <summary>A frame entering a function (Begin) opens a call; its End closes it; a step moves the current call.</summary>
    internal void Push(ExecFrame frame)
    {
      lock (m_frames)
      {
        if (frame.Event == ExecEvent.Begin || m_frames.Count == 0)
          m_frames.Add(frame);
        else if (frame.Event == ExecEvent.End && m_frames.Count > 1)
          m_frames.RemoveAt(m_frames.Count - 1);
        else
          m_frames[m_frames.Count - 1] = frame;
      }
      CurrentFrame = frame;
    }

    internal int Depth { get { lock (m_frames) return m_frames.Count; } }

    internal void Clear()
    {
      lock (m_frames)
        m_frames.Clear();
      CurrentFrame = ExecFrame.Empty;
    }
  }
}
