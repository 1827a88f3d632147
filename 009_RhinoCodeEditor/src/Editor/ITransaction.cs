namespace RhinoCodeEditor.Editor;

/// <summary>
/// A batched or silenced stretch of property changes; disposing it ends the stretch.
/// </summary>
interface ITransaction : IDisposable
{
}

/// <summary>
/// Runs its end action once, when disposed.
/// </summary>
sealed class Transaction : ITransaction
{
  private Action? _end;

  public Transaction(Action end) => _end = end;

  public void Dispose()
  {
    _end?.Invoke();
    _end = null;
  }
}
