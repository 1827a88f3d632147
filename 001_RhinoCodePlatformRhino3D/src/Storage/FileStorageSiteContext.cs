/*
 * Shows Eto open, save and folder dialogs on behalf of a file storage site and turns the chosen
 * path into storage through _site. Static state shared by every instance remembers the last load
 * directory, the last save directory and the last chosen filter, so each dialog reopens where the
 * previous one left off. Each Load and Store follows the same steps. It applies the remembered
 * directory, installs the filters and shows the dialog modally over m_parent. On OK it records the
 * directory, and the chosen filter where there is one, then asks _site to load or store the file.
 * If the user cancels, the method returns null.
 */
using Eto.Forms;
using Rhino.Runtime.Code.Storage;
using Rhino.Runtime.Code.Storage.Local;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace RhinoCodePlatform.Rhino3D.Storage
{
  internal sealed partial class FileStorageSiteContext : StorageSiteContext<Control>
  {
    readonly FileStorageSite _site;

    public FileStorageSiteContext(FileStorageSite site, Control parent)
      : base(parent)
    {
      _site = site;
    }

    #region state

    /// <summary>
    /// The filter is held weakly, so remembering it does not keep it alive. GetLastUsedFilter
    /// returns null once the filter has been collected.
    /// </summary>
    static WeakReference<IStorageFilter> s_lastUsedFilter = new WeakReference<IStorageFilter>(null);

    static IStorageFilter GetLastUsedFilter()
    {
      return s_lastUsedFilter.TryGetTarget(
        out IStorageFilter filter) ? filter : null;
    }

    static void SetLastUsedFilter(IStorageFilter filter)
    {
      s_lastUsedFilter = new WeakReference<IStorageFilter>(filter);
    }

    static Uri s_lastLoadUri = null;

    static void SetLastUsedLoadUri(OpenFileDialog dialog)
    {
      try
      {
        // This records the folder of the chosen file, not the file itself. Any exception is
        // swallowed, for example the Uri constructor throwing on a null directory name, so
        // remembering a folder never interrupts the dialog flow.
        s_lastLoadUri = new Uri(Path.GetDirectoryName(dialog.FileName));
      }
      catch { }
    }

    static void ApplyLastUsedLoadUri(OpenFileDialog dialog)
    {
      try
      {
        // Nothing is applied until a folder has been recorded, so the first dialog opens wherever
        // Eto places it by default.
        if (s_lastLoadUri is Uri uri) { dialog.Directory = uri; }
      }
      catch { }
    }

    static Uri s_lastStoreUri = null;

    static void SetLastUsedStoreUri(SaveFileDialog dialog)
    {
      try
      {
        s_lastStoreUri = new Uri(Path.GetDirectoryName(dialog.FileName));
      }
      catch { }
    }

    static void ApplyLastUsedStoreUri(SaveFileDialog dialog)
    {
      try
      {
        if (s_lastStoreUri is Uri uri) { dialog.Directory = uri; }
      }
      catch { }
    }

    #endregion

    public override IStorage Load(string prompt)
    {
      var dialog = new OpenFileDialog() { Title = prompt };

      ApplyLastUsedLoadUri(dialog);

      if (DialogResult.Ok == dialog.ShowDialog(m_parent))
      {
        SetLastUsedLoadUri(dialog);

        return _site.Load(new Uri(dialog.FileName));
      }

      return null;
    }

    public override IStorage Load(IStorageFilter filter, string prompt)
    {
      var dialog = new OpenFileDialog()
      { Title = prompt, MultiSelect = false };

      ApplyLastUsedLoadUri(dialog);

      // SetFilter clears the existing filters first. A filter that is not extension-based leaves
      // the dialog with no filters at all.
      FileStorageSiteFilter.SetFilter(dialog, filter);

      if (DialogResult.Ok == dialog.ShowDialog(m_parent))
      {
        SetLastUsedLoadUri(dialog);

        return _site.Load(new Uri(dialog.FileName));
      }

      return null;
    }

    public override IStorage Load(
      IEnumerable<IStorageFilter> filters,
      string prompt)
    {
      var dialog = new OpenFileDialog()
      { Title = prompt, MultiSelect = false };

      ApplyLastUsedLoadUri(dialog);

      // The remembered filter is passed along as the preferred choice. SetFilters uses it only if
      // it is still in the supplied list.
      FileStorageSiteFilter.SetFilters(
        dialog, filters, GetLastUsedFilter());

      if (DialogResult.Ok == dialog.ShowDialog(m_parent))
      {
        // Only filters that wrap a storage filter are remembered. Any other CurrentFilter leaves
        // the remembered one unchanged.
        if (dialog.CurrentFilter is FileStorageSiteFilter filter)
        {
          SetLastUsedFilter(filter.StorageFilter);
        }

        SetLastUsedLoadUri(dialog);

        return _site.Load(new Uri(dialog.FileName));
      }

      return null;
    }

    public override IStorage Store(string prompt, string title)
    {
      var dialog = new FileStorageSaveDialog() { Title = prompt };
      dialog.SetTitle(title);

      ApplyLastUsedStoreUri(dialog);

      if (DialogResult.Ok == dialog.ShowDialog(m_parent))
      {
        SetLastUsedStoreUri(dialog);

        return _site.Store(new Uri(dialog.FileName));
      }

      return null;
    }

    public override IStorage Store(
      IStorageFilter filter,
      string prompt,
      string title)
    {
      var dialog = new FileStorageSaveDialog() { Title = prompt };
      dialog.SetTitle(title);

      ApplyLastUsedStoreUri(dialog);

      // A read-only filter is rejected before the dialog is shown, so the user is never asked to
      // pick a save target that cannot be written.
      if (filter.IsReadOnly)
      {
        throw new Exception(
          "Storage filter is ReadOnly"
          );
      }

      FileStorageSiteFilter.SetFilter(dialog, filter);

      if (DialogResult.Ok == dialog.ShowDialog(m_parent))
      {
        SetLastUsedStoreUri(dialog);

        return _site.Store(new Uri(dialog.FileName));
      }

      return null;
    }

    public override IStorage Store(
      IEnumerable<IStorageFilter> filters,
      string prompt,
      string title)
    {
      var dialog = new FileStorageSaveDialog() { Title = prompt };
      dialog.SetTitle(title);

      ApplyLastUsedStoreUri(dialog);

      FileStorageSiteFilter.SetFilters(
        dialog,
        filters.Where(sf => !sf.IsReadOnly),
        GetLastUsedFilter());

      if (DialogResult.Ok == dialog.ShowDialog(m_parent))
      {
        if (dialog.CurrentFilter is FileStorageSiteFilter filter)
        {
          SetLastUsedFilter(filter.StorageFilter);
        }

        SetLastUsedStoreUri(dialog);

        return _site.Store(new Uri(dialog.FileName));
      }

      return null;
    }

    public override Uri GetPath(string prompt)
    {
      var dialog = new SelectFolderDialog()
      { Title = prompt, };

      if (dialog.ShowDialog(m_parent) == DialogResult.Ok)
      {
        // This returns null when no directory was chosen or when the path cannot be turned into a
        // Uri.
        if (dialog.Directory is string path)
        {
          if (path.ToUri() is Uri uri)
          {
            return uri;
          }
        }
      }

      return null;
    }
  }
}
