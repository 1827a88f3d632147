// Stands in for the scripting runtime's storage change notices: what changed in a storage (its text, state or name) and the handler that hears it.
using System;

namespace Rhino.Runtime.Code.Storage.Local
{
  public enum StorageChangeKind
  {
    Touch,
    Textual,
    CommittingTouch,
    ReadOnlyUpdate,
    Loaded,
    Unloaded,
    Renamed,
    Destroyed,
  }

  public delegate void StorageChangedEventHandler(IStorage storage, StorageChangedEventArgs args);

  public class StorageChangedEventArgs : EventArgs
  {
    public Uri Uri { get; }
    public StorageChangeKind Kind { get; }

    public StorageChangedEventArgs(Uri uri, StorageChangeKind kind)
    {
      Uri = uri;
      Kind = kind;
    }
  }

  /// <summary>The storage now lives at Uri.</summary>
  public sealed class StorageRenamedEventArgs : StorageChangedEventArgs
  {
    public StorageRenamedEventArgs(Uri uri) : base(uri, StorageChangeKind.Renamed) { }
  }
}
