// Stands in for the scripting runtime's file storage change events: a watcher on the file raises Changed while Events is on.
using System;
using System.IO;
using Rhino.Runtime.Code.Storage.Local;

namespace Rhino.Runtime.Code.Storage
{
  public sealed partial class FileStorage
  {
    FileSystemWatcher m_watcher;

    public override bool Events
    {
      get => m_watcher is not null;
      set
      {
        if (value == Events)
          return;
        if (value)
        {
          m_watcher = new FileSystemWatcher(Path.GetDirectoryName(Uri.LocalPath), Path.GetFileName(Uri.LocalPath));
          m_watcher.Changed += (_, _) => OnChanged(new StorageChangedEventArgs(Uri, StorageChangeKind.Textual));
          m_watcher.EnableRaisingEvents = true;
        }
        else
        {
          m_watcher.Dispose();
          m_watcher = null;
        }
      }
    }
  }
}
