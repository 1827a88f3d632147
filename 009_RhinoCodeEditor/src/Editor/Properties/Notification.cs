/*
 * Carries one message for the control tray, along with its kind and whether it dismisses itself.
 * For failures it also carries the code reference and the exception behind the message. Each
 * instance gets a fresh Guid in Id.
 */
using Rhino.Runtime.Code.Execution;

using RhinoCodeEditor.Controls;

namespace RhinoCodeEditor.Editor.Properties;

/// <summary>
/// Represents a notification that is shown to the user in the control tray.
/// </summary>
internal class Notification
{
  /// <summary>
  /// Shared instance with an empty message, Ok kind and auto-dismiss on.
  /// </summary>
  public static Notification Empty { get; } = new(string.Empty);

  public Guid Id { get; } = Guid.NewGuid();
  public string Message { get; }
  public ControlBoardMessageKind NotificationKind { get; }
  public bool AutoDismiss { get; }
  public CodeReference Reference { get; } = CodeReference.Empty;
  public Exception? Exception { get; }

  public Notification(
    string message,
    ControlBoardMessageKind kind = ControlBoardMessageKind.Ok,
    bool autoDismiss = true)
  {
    Message = message;
    NotificationKind = kind;
    AutoDismiss = autoDismiss;
  }

  /// <summary>
  /// The error form always sets AutoDismiss to false, unlike the first constructor's default of
  /// true.
  /// </summary>
  public Notification(
    string message,
    CodeReference reference,
    Exception exception,
    bool isPlatformError = false)
  {
    Message = message;
    Reference = reference;
    Exception = exception;
    NotificationKind = isPlatformError ?
      ControlBoardMessageKind.PlatformError :
      ControlBoardMessageKind.Error;
    AutoDismiss = false;
  }
}
