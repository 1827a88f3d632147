namespace RhinoCodeEditor.Editor.Commands;

/// <summary>
/// Names one recorded action; None stands for an empty undo or redo side.
/// </summary>
sealed class ActionIdentity : IEquatable<ActionIdentity>
{
  public static ActionIdentity None { get; } = new(string.Empty);

  public Guid Id { get; } = Guid.NewGuid();

  public string Name { get; }

  public ActionIdentity(string name) => Name = name;

  public bool Equals(ActionIdentity? other) => other is not null && Id == other.Id;

  public override bool Equals(object? obj) => Equals(obj as ActionIdentity);

  public override int GetHashCode() => Id.GetHashCode();

  public override string ToString() => Name;

  public static bool operator ==(ActionIdentity? a, ActionIdentity? b) => a is null ? b is null : a.Equals(b);

  public static bool operator !=(ActionIdentity? a, ActionIdentity? b) => !(a == b);
}

/// <summary>
/// An undoable editor action known by its name.
/// </summary>
abstract class CommandAction : ICommandAction
{
  public ActionIdentity Id { get; }

  protected CommandAction(string name) => Id = new ActionIdentity(name);

  public abstract Task Undo(RCE rce);

  public abstract Task Redo(RCE rce);
}

/// <summary>
/// An undoable action on one open code, found again by the code's id.
/// </summary>
abstract class CodeCommandAction : CommandAction, ICodeCommandAction
{
  public Guid CodeId { get; }

  protected CodeCommandAction(string name, Guid codeId) : base(name) => CodeId = codeId;
}
