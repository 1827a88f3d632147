// Stands in for the scripting runtime's file storage change events: a watcher on the file raises Changed while Events is on.
using System;
using System.IO;
using Rhino.Runtime.Code.Storage.Local;

namespace Rhino.Runtime.Code.Storage
{
  public sealed partial class FileStorage
  {
    FileSystemWatcher m_watcher;
    StorageEventFilter m_eventsFilter = StorageEventFilter.Changes;

    public override StorageEventFilter EventsFilter
    {
      get => m_eventsFilter;
      set
      {
        m_eventsFilter = value;
        if (m_watcher is not null)
          m_watcher.NotifyFilter = NotifyFilterOf(value);
      }
    }

    static NotifyFilters NotifyFilterOf(StorageEventFilter filter) =>
      (filter.HasFlag(StorageEventFilter.Changes) ? NotifyFilters.LastWrite | NotifyFilters.Size : 0)
      | (filter.HasFlag(StorageEventFilter.Attributes) ? NotifyFilters.LastWrite | NotifyFilters.Attributes : 0);

    public override bool Events
    {
      get => m_watcher is not null;
      set
      {
        if (value == Events)
          return;
        if (value)
        {
          m_watcher = new FileSystemWatcher(Path.GetDirectoryName(Uri.LocalPath), Path.GetFileName(Uri.LocalPath)) { NotifyFilter = NotifyFilterOf(m_eventsFilter) };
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
