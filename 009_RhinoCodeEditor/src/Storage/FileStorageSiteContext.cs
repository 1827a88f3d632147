/*
 * Shows Eto open, save and folder dialogs over a parent Form and turns the chosen path into
 * storage through the owning FileStorageSite. Load overloads use an OpenFileDialog and Store
 * overloads use a FileStorageSaveDialog. Each applies no filter, one filter or a list of filters
 * through FileStorageSiteFilter, and a cancelled dialog returns null. The list overloads share one
 * static last-used filter across all contexts: they read it as the default and overwrite it after
 * a successful choice.
 */
using Eto.Forms;

namespace RhinoCodeEditor.Storage;

sealed partial class FileStorageSiteContext: StorageSiteContext<Form>
{
  public FileStorageSiteContext(FileStorageSite site, Form parent)
  {
    _site = site;
    Parent = parent;
  }

  /// <summary>
  /// Held weakly so that remembering a filter does not keep it alive; once it is collected,
  /// GetLastUsedFilter returns null and no default is offered.
  /// </summary>
  private static WeakReference<IStorageFilter> s_lastUsedFilter = new WeakReference<IStorageFilter>(null);

  private static IStorageFilter GetLastUsedFilter()
  {
    return s_lastUsedFilter.TryGetTarget(out IStorageFilter result) ? result : null;
  }

  private static void SetLastUsedFilter(IStorageFilter filter)
  {
    s_lastUsedFilter = new WeakReference<IStorageFilter>(filter);
  }

  private readonly FileStorageSite _site;

  public override Form Parent { get; }

  public override IStorage Load(string prompt)
  {
    var openDialog = new OpenFileDialog
    {
      Title = prompt
    };

    if (DialogResult.Ok == openDialog.ShowDialog(Parent))
    {
      // An absolute local path from the dialog becomes a file: URI, which is the scheme this site
      // handles.
      return _site.Load(new Uri(openDialog.FileName));
    }

    return null;
  }

  public override IStorage Load(IStorageFilter filter, string prompt)
  {
    var openDialog = new OpenFileDialog
    {
      Title = prompt,
      MultiSelect = false
    };

    // Replaces the dialog's filters; a filter that is not a StorageUriExtensionFilter leaves the
    // dialog with none.
    FileStorageSiteFilter.SetFilter(openDialog, filter);

    if (DialogResult.Ok == openDialog.ShowDialog(Parent))
    {
      return _site.Load(new Uri(openDialog.FileName));
    }

    return null;
  }

  public override IStorage Load(IEnumerable<IStorageFilter> filters, string prompt)
  {
    var openFileDialog = new OpenFileDialog
    {
      Title = prompt,
      MultiSelect = false
    };

    FileStorageSiteFilter.SetFilters(openFileDialog, filters, GetLastUsedFilter());

    if (DialogResult.Ok == openFileDialog.ShowDialog(Parent))
    {
      // A selected filter is remembered only when it belongs to this site's filter type.
      if (openFileDialog.CurrentFilter is FileStorageSiteFilter openFilter)
      {
        SetLastUsedFilter(openFilter.StorageFilter);
      }

      return _site.Load(new Uri(openFileDialog.FileName));
    }

    return null;
  }

  public override IStorage Store(string prompt, string title)
  {
    var saveDialog = new FileStorageSaveDialog
    {
      Title = prompt
    };

    saveDialog.SetTitle(title);

    if (DialogResult.Ok == saveDialog.ShowDialog(Parent))
    {
      return _site.Store(new Uri(saveDialog.FileName));
    }

    return null;
  }

  public override IStorage Store(IStorageFilter filter, string prompt, string title)
  {
    var saveDialog = new FileStorageSaveDialog
    {
      Title = prompt
    };

    saveDialog.SetTitle(title);

    // Read-only filters are refused before the dialog opens, so nothing is saved through them.
    if (filter.IsReadOnly)
    {
      throw new Exception("Storage filter is ReadOnly");
    }

    FileStorageSiteFilter.SetFilter(saveDialog, filter);

    if (DialogResult.Ok == saveDialog.ShowDialog(Parent))
    {
      return _site.Store(new Uri(saveDialog.FileName));
    }

    return null;
  }

  public override IStorage Store(IEnumerable<IStorageFilter> filters, string prompt, string title)
  {
    var saveDialog = new FileStorageSaveDialog
    {
      Title = prompt
    };

    saveDialog.SetTitle(title);

    // Read-only filters are dropped from the list offered for saving; the remembered filter then
    // counts only if it is still in the filtered list.
    FileStorageSiteFilter.SetFilters(saveDialog, filters.Where(sf => !sf.IsReadOnly), GetLastUsedFilter());

    if (DialogResult.Ok == saveDialog.ShowDialog(Parent))
    {
      if (saveDialog.CurrentFilter is FileStorageSiteFilter saveFilter)
      {
        SetLastUsedFilter(saveFilter.StorageFilter);
      }

      return _site.Store(new Uri(saveDialog.FileName));
    }

    return null;
  }

  public override Uri GetPath(string prompt)
  {
    var selectDialog = new SelectFolderDialog
    {
      Title = prompt
    };

    if (selectDialog.ShowDialog(Parent) == DialogResult.Ok)
    {
      string directory = selectDialog.Directory;
      Uri uri = directory != null ? directory.ToUri() : null;

      // A folder path that is null, or that fails to convert, gives null, the same as a cancelled
      // dialog.
      if (uri != null)
      {
        return uri;
      }
    }

    return null;
  }
}
