using Rhino.Runtime.Code.Execution;

using RhinoCodeEditor.Controls;

namespace RhinoCodeEditor.Editor.Properties;

/// <summary>
/// An error of one run, known by the context it happened in.
/// </summary>
internal class ErrorNotification : Notification
{
  public ContextIdentity ContextId { get; }

  public ErrorNotification(string message, ContextIdentity contextId, Exception exception)
    : base(message, CodeReference.Empty, exception)
  {
    ContextId = contextId;
  }

  protected ErrorNotification(string message, ContextIdentity contextId, CodeReference reference, Exception exception, bool isPlatformError)
    : base(message, reference, exception, isPlatformError)
  {
    ContextId = contextId;
  }
}

/// <summary>
/// An error of one run that points at a place in the code.
/// </summary>
internal sealed class RunErrorNotification : ErrorNotification
{
  public RunErrorNotification(string message, ContextIdentity contextId, CodeReference reference, ControlBoardMessageKind kind, Exception exception)
    : base(message, contextId, reference, exception, kind == ControlBoardMessageKind.PlatformError)
  {
  }
}
