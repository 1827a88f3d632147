using System;
using System.Collections.Generic;
using System.Reflection;

using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Text;

namespace Rhino.Runtime.Code.Languages.Roslyn.Core
{
  /// <summary>
  /// The trace endpoint compiled scripts call: the trace sprinkler writes calls to Trace and
  /// TraceCatch with the code id, and the tracker hands them to the tracer of that code.
  /// </summary>
  public static class RoslynTracer
  {
    /// <summary>
    /// The variables in scope at a trace point, as name and value pairs.
    /// </summary>
    public sealed class Scope
    {
      public IReadOnlyList<(string, object)> Variables { get; }

      public Scope((string, object)[] variables)
      {
        Variables = variables;
      }
    }

    /// <summary>
    /// Tracers by code id, and the last line traced for each code.
    /// </summary>
    public sealed class CodeTracker
    {
      readonly Dictionary<Guid, IExecTracer> _tracers = new Dictionary<Guid, IExecTracer>();
      readonly Dictionary<Guid, int> _lines = new Dictionary<Guid, int>();

      public void BeginTrack(Code code, IExecTracer tracer)
      {
        lock (_tracers)
        {
          _tracers[code.Id] = tracer;
          _lines.Remove(code.Id);
        }
      }

      public void EndTrack(Code code)
      {
        lock (_tracers)
          _tracers.Remove(code.Id);
      }

      internal bool TryGetTracer(Guid id, out IExecTracer tracer)
      {
        lock (_tracers)
          return _tracers.TryGetValue(id, out tracer);
      }

      internal void SetLine(Guid id, int line)
      {
        lock (_tracers)
          _lines[id] = line;
      }

      internal bool TryGetLine(Guid id, out int line)
      {
        lock (_tracers)
          return _lines.TryGetValue(id, out line);
      }
    }

    public static CodeTracker Tracker { get; } = new CodeTracker();

    public static void Trace(Guid id, Uri uri, int line, int kind, Scope scope)
    {
      if (!Tracker.TryGetTracer(id, out var tracer))
        return;
      Tracker.SetLine(id, line);
      tracer.Trace(new ExecFrame(id, uri, line, (ExecEvent)kind, scope.Variables));
    }

    public static void TraceCatch(Guid id, Uri uri, Exception exception)
    {
      if (Tracker.TryGetTracer(id, out var tracer))
        tracer.TraceCatch(id, uri, exception);
      else
        RhinoCode.Logger.Error($"Error running {uri} | {exception.Message}");
    }

    /// <summary>
    /// The script's own exception, placed at the last line traced when the build was traced.
    /// </summary>
    public static ExecuteException CreateException(Code code, BuildKind kind, Exception exception)
    {
      while (exception is TargetInvocationException { InnerException: { } inner })
        exception = inner;

      var position = TextPosition.None;
      if (kind > BuildKind.Release && Tracker.TryGetLine(code.Id, out int line))
        position = new TextPosition(line);
      return new ExecuteException(exception.Message, new RoslynCodeException(exception).ToString(), position, exception);
    }
  }
}
