// Stands in for the scripting runtime's storage change notice (a local file changed on disk).
using System;

namespace Rhino.Runtime.Code.Storage.Local
{
  public sealed class StorageChangedEventArgs : EventArgs
  {
    public Uri Uri { get; }

    public StorageChangedEventArgs(Uri uri) { Uri = uri; }
  }
}
