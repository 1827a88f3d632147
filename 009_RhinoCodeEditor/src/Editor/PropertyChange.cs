namespace RhinoCodeEditor.Editor;

/// <summary>
/// What changed on an editor property since the last reset. Each reset starts a new change with
/// a new id, so a change already handled is known by its id.
/// </summary>
abstract class PropertyChange<TScope> : IPropertyChange<TScope> where TScope : Enum
{
  public Guid Id { get; protected set; } = Guid.NewGuid();

  public abstract TScope Scope { get; protected set; }

  public abstract void SetScope(TScope scope);

  /// <summary>
  /// True when the change shares a flag with <paramref name="scope"/>; an empty scope shares none.
  /// </summary>
  public bool HasScope(TScope scope) => (Convert.ToUInt64(Scope) & Convert.ToUInt64(scope)) != 0;

  public virtual void Reset()
  {
    Id = Guid.NewGuid();
  }
}
