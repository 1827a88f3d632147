/*
 * Observable, disposable editor property that exposes its trigger, its current change scoped by
 * TScope, and two transaction factories, BatchChange and Silent.
 */
using System.ComponentModel;

namespace RhinoCodeEditor.Editor;

interface IProperty<TScope, TChange> : INotifyPropertyChanged, IDisposable where TScope : Enum where TChange : IPropertyChange<TScope>
{
  object TriggerProperty { get; }

  TChange CurrentChange { get; }

  ITransaction BatchChange();

  ITransaction Silent();
}
