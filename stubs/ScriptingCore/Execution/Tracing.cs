// Stands in for the scripting runtime's execution tracing: trace events of a running code and the tracers that record them.
using System;
using System.Collections.Generic;

namespace Rhino.Runtime.Code.Execution
{
  public enum ExecEvent
  {
    Start,
    Begin,
    Step,
    Evaluation,
    End,
  }

  /// <summary>One trace event: where a traced code is and the variables it sees.</summary>
  public sealed class ExecFrame
  {
    public static ExecFrame Empty { get; } = new ExecFrame(Guid.Empty, null, 0, ExecEvent.Start, Array.Empty<(string, object)>());

    public Guid Id { get; }
    public Uri Uri { get; }
    public int LineNumber { get; }
    public ExecEvent Event { get; }
    public IReadOnlyList<(string Name, object Value)> Variables { get; }
    public Diagnostics.CodeReference Reference => new Diagnostics.CodeReference(Uri, LineNumber, 0);
    /// <summary>The context of the run that traced the frame (set by the debug controls).</summary>
    public ContextIdentity ContextId { get; internal set; } = ContextIdentity.Unknown;

    public ExecFrame(Guid id, Uri uri, int lineNumber, ExecEvent execEvent, IReadOnlyList<(string, object)> variables)
    {
      Id = id;
      Uri = uri;
      LineNumber = lineNumber;
      Event = execEvent;
      Variables = variables;
    }
  }

  public interface IExecTracer
  {
    void Trace(ExecFrame frame);
    void TraceCatch(Guid id, Uri uri, Exception exception);
  }
}
