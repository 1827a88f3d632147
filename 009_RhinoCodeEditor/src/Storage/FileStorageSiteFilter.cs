/*
 * Adapts RhinoCode extension filters into Eto FileFilter entries for file dialogs and keeps the
 * source filter so a user's choice can be mapped back. Equality and hashing defer to the wrapped
 * StorageFilter, which lets SetFilters collapse repeated filters in a HashSet. SetFilter and
 * SetFilters both clear the dialog first and drop any filter that is not a
 * StorageUriExtensionFilter.
 */
using Eto.Forms;

namespace RhinoCodeEditor.Storage;

sealed class FileStorageSiteFilter: FileFilter, IEquatable<FileStorageSiteFilter>
{
  public StorageUriExtensionFilter StorageFilter { get; }
  
  public static void SetFilter(FileDialog dialog, IStorageFilter filter)
  {
    dialog.Filters.Clear();
    
    if (filter is StorageUriExtensionFilter ufilter)
    {
      dialog.Filters.Add(new FileStorageSiteFilter(ufilter));
    }
  }
  
  public static void SetFilters(FileDialog dialog, IEnumerable<IStorageFilter> filters, IStorageFilter defaultFilter)
  {
    var set = new HashSet<FileStorageSiteFilter>();

    // The default counts only if it is also among the offered filters; it is added first, and the
    // set ignores its second copy from the loop below.
    if (defaultFilter is StorageUriExtensionFilter default_ufilter && filters.Contains(defaultFilter))
    {
      set.Add(new FileStorageSiteFilter(default_ufilter));
    }

    foreach (var ufilter in filters.OfType<StorageUriExtensionFilter>())
    {
      set.Add(new FileStorageSiteFilter(ufilter));
    }

    dialog.Filters.Clear();

    // HashSet enumeration order is not guaranteed, so the dialog's order can differ from the input
    // order.
    foreach (var filter in set)
    {
      dialog.Filters.Add(filter);
    }
  }

  public FileStorageSiteFilter(StorageUriExtensionFilter filter)
  {
    if (filter is null)
    {
      throw new ArgumentNullException(nameof(filter));
    }
    
    StorageFilter = filter;
    
    Name = filter.Description;
    // Each bare extension gets a leading dot; for example, md becomes .md.
    Extensions = filter.Extensions.Select((string ext) => $".{ext}").ToArray();
  }

  public bool Equals(FileStorageSiteFilter other)
  {
    if (other is null)
    {
      return false;
    }
    
    // Two adapters are equal exactly when their wrapped filters are equal, consistent with
    // GetHashCode.
    return StorageFilter.Equals(other.StorageFilter);
  }

  public override bool Equals(object obj)
  {
    return Equals(obj as FileStorageSiteFilter);
  }

  public override int GetHashCode()
  {
    return StorageFilter.GetHashCode();
  }

  public override string ToString()
  {
    return "FileStorageSiteFilter " + StorageFilter.Description;
  }
}
