using System.ComponentModel;

namespace RhinoCodeEditor.Editor;

/// <summary>
/// An editor property that tells its subscribers of a change by raising PropertyChanged for a new
/// TriggerProperty. Triggers inside a batch are held back and raised once when the outermost batch
/// ends; triggers inside a silent stretch are dropped.
/// </summary>
abstract class BaseProperty<TScope, TChange> : IProperty<TScope, TChange>
  where TScope : Enum
  where TChange : IPropertyChange<TScope>
{
  private int _batches;
  private int _silents;
  private bool _pending;

  public event PropertyChangedEventHandler? PropertyChanged;

  public object TriggerProperty { get; private set; } = new object();

  public abstract TChange CurrentChange { get; }

  public ITransaction BatchChange()
  {
    _batches++;
    return new Transaction(() =>
    {
      if (--_batches == 0 && _pending)
        Trigger();
    });
  }

  public ITransaction Silent()
  {
    _silents++;
    return new Transaction(() => _silents--);
  }

  /// <summary>
  /// Makes the change and raises it once.
  /// </summary>
  protected void TriggerWith(Action change)
  {
    change();
    Trigger();
  }

  public void Trigger()
  {
    if (_silents > 0)
      return;

    if (_batches > 0)
    {
      _pending = true;
      return;
    }

    _pending = false;
    TriggerProperty = new object();
    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(TriggerProperty)));
  }

  public void Dispose()
  {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  protected virtual void Dispose(bool disposing)
  {
  }
}
