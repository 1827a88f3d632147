/*
 * Connects a file storage site to Eto file dialogs: one open, save or folder dialog per call, with
 * the chosen path turned into a `Uri` and passed to the site's `Load` or `Store`. Static state
 * shared by every instance remembers the last directory, for both loading and saving, and the last
 * filter picked in a multi-filter dialog, so the next dialog opens there. Filters reach the dialog
 * through `EtoFileStorageSiteFilter`. A cancelled dialog gives null, or an empty sequence for
 * `LoadMany`.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Eto.Forms;

using Rhino.Runtime.Code.Storage;
using Rhino.Runtime.InProcess;

namespace RhinoCodePlatform.Rhino3D.Storages
{
  public sealed class EtoFileStorageSiteContext : StorageSiteContext<Control>
  {
    private readonly EtoFileStorageSite _site;

    public EtoFileStorageSiteContext(EtoFileStorageSite site, Control parent)
      : base(parent)
    {
      _site = site;
    }

    /// <summary>
    /// Held weakly, so remembering a filter never keeps it alive; once it is collected,
    /// `GetLastUsedFilter` returns null.
    /// </summary>
    static readonly WeakReference<IStorageFilter> s_lastUsedFilter = new(null);
    /// <summary>
    /// One directory serves both open and save dialogs, so a file saved in one folder makes the
    /// next open dialog start there too.
    /// </summary>
    static Uri s_lastDirectoryUri = null;
    sealed class FileStorageSaveDialog : SaveFileDialog
    {
      public void SetTitle(string title)
      {
        // A null or empty title leaves the dialog's own default file name in place.
        if (string.IsNullOrEmpty(title))
          return;

        FileName = title;
      }
    }

    static IStorageFilter GetLastUsedFilter()
    {
      if (s_lastUsedFilter.TryGetTarget(out var target))
        return target;
      return null;
    }

    static void SetLastUsedFilter(IStorageFilter filter)
    {
      s_lastUsedFilter.SetTarget(filter);
    }

    static void SetLastUsedLoadUri(OpenFileDialog dialog)
    {
      // Errors here are ignored, for example when the chosen file name has no directory part, so
      // the directory chosen before stays.
      try
      {
        s_lastDirectoryUri = new Uri(Path.GetDirectoryName(dialog.FileName));
      }
      catch { }
    }

    static void ApplyLastUsedLoadUri(OpenFileDialog dialog)
    {
      // If the dialog refuses the stored directory, the error is ignored and the dialog opens at
      // its default location.
      try
      {
        if (s_lastDirectoryUri is not null)
          dialog.Directory = s_lastDirectoryUri;
      }
      catch { }
    }

    static void SetLastUsedStoreUri(SaveFileDialog dialog)
    {
      try
      {
        s_lastDirectoryUri = new Uri(Path.GetDirectoryName(dialog.FileName));
      }
      catch { }
    }

    static void ApplyLastUsedStoreUri(SaveFileDialog dialog)
    {
      try
      {
        if (s_lastDirectoryUri is not null)
          dialog.Directory = s_lastDirectoryUri;
      }
      catch { }
    }

    #region IStorageSiteContext

    public override IStorage Load(string prompt)
    {
      var dialog = new OpenFileDialog
      {
        Title = prompt,
        MultiSelect = false,
      };

      ApplyLastUsedLoadUri(dialog);

      // The dialog is modal over the parent control given to the constructor.
      if (DialogResult.Ok == dialog.ShowDialog(m_parent))
      {
        SetLastUsedLoadUri(dialog);

        var uri = new Uri(dialog.FileName);
        return _site.Load(uri);
      }

      return null;
    }

    public override IStorage Load(IStorageFilter filter, string prompt)
    {
      var dialog = new OpenFileDialog
      {
        Title = prompt,
        MultiSelect = false,
      };

      ApplyLastUsedLoadUri(dialog);
      EtoFileStorageSiteFilter.SetFilter(dialog, filter);

      if (DialogResult.Ok == dialog.ShowDialog(m_parent))
      {
        SetLastUsedLoadUri(dialog);

        var uri = new Uri(dialog.FileName);
        return _site.Load(uri);
      }

      return null;
    }

    public override IStorage Load(IEnumerable<IStorageFilter> filters, string prompt)
    {
      var dialog = new OpenFileDialog
      {
        Title = prompt,
        MultiSelect = false,
      };

      ApplyLastUsedLoadUri(dialog);
      // Passing the last filter picked lets `SetFilters` put it first, but only if it is still
      // among the filters offered now.
      EtoFileStorageSiteFilter.SetFilters(dialog, filters, GetLastUsedFilter());

      if (DialogResult.Ok == dialog.ShowDialog(m_parent))
      {
        // Only the multi-filter overloads record the chosen filter, so single-filter calls never
        // change the remembered one.
        if (dialog.CurrentFilter is EtoFileStorageSiteFilter currentFilter)
          SetLastUsedFilter(currentFilter.StorageFilter);

        SetLastUsedLoadUri(dialog);

        var uri = new Uri(dialog.FileName);
        return _site.Load(uri);
      }

      return null;
    }

    /// <summary>
    /// This is an iterator, so no dialog appears until the caller starts enumerating, and every new
    /// enumeration shows the dialog again.
    /// </summary>
    public override IEnumerable<IStorage> LoadMany(string prompt)
    {
      var dialog = new OpenFileDialog
      {
        Title = prompt,
        MultiSelect = true,
      };

      ApplyLastUsedLoadUri(dialog);

      if (DialogResult.Ok == dialog.ShowDialog(m_parent))
      {
        SetLastUsedLoadUri(dialog);

        // Files are loaded one at a time as the caller advances, so a failing load stops the
        // sequence partway.
        foreach (var filename in dialog.Filenames)
        {
          var uri = new Uri(filename);
          var storage = _site.Load(uri);
          yield return storage;
        }
      }
    }

    public override IEnumerable<IStorage> LoadMany(IStorageFilter filter, string prompt)
    {
      var dialog = new OpenFileDialog
      {
        Title = prompt,
        MultiSelect = true,
      };

      ApplyLastUsedLoadUri(dialog);
      EtoFileStorageSiteFilter.SetFilter(dialog, filter);

      if (DialogResult.Ok == dialog.ShowDialog(m_parent))
      {
        SetLastUsedLoadUri(dialog);

        foreach (var filename in dialog.Filenames)
        {
          var uri = new Uri(filename);
          var storage = _site.Load(uri);
          yield return storage;
        }
      }
    }

    public override IEnumerable<IStorage> LoadMany(IEnumerable<IStorageFilter> filters, string prompt)
    {
      var dialog = new OpenFileDialog
      {
        Title = prompt,
        MultiSelect = true,
      };

      ApplyLastUsedLoadUri(dialog);
      EtoFileStorageSiteFilter.SetFilters(dialog, filters, GetLastUsedFilter());

      if (DialogResult.Ok == dialog.ShowDialog(m_parent))
      {
        if (dialog.CurrentFilter is EtoFileStorageSiteFilter currentFilter)
          SetLastUsedFilter(currentFilter.StorageFilter);

        SetLastUsedLoadUri(dialog);

        foreach (var filename in dialog.Filenames)
        {
          var uri = new Uri(filename);
          var storage = _site.Load(uri);
          yield return storage;
        }
      }
    }

    public override IStorage Store(string prompt, string title)
    {
      var dialog = new FileStorageSaveDialog
      {
        Title = prompt,
      };

      dialog.SetTitle(title);
      ApplyLastUsedStoreUri(dialog);

      if (DialogResult.Ok == dialog.ShowDialog(m_parent))
      {
        SetLastUsedStoreUri(dialog);

        var uri = new Uri(dialog.FileName);
        return _site.Store(uri);
      }

      return null;
    }

    public override IStorage Store(IStorageFilter filter, string prompt, string title)
    {
      var dialog = new FileStorageSaveDialog
      {
        Title = prompt,
      };

      dialog.SetTitle(title);
      ApplyLastUsedStoreUri(dialog);

      // A read-only filter throws before any dialog is shown.
      if (filter.IsReadOnly)
        throw new Exception("Storage filter is ReadOnly");

      EtoFileStorageSiteFilter.SetFilter(dialog, filter);

      if (DialogResult.Ok == dialog.ShowDialog(m_parent))
      {
        SetLastUsedStoreUri(dialog);

        var uri = new Uri(dialog.FileName);
        return _site.Store(uri);
      }

      return null;
    }

    public override IStorage Store(IEnumerable<IStorageFilter> filters, string prompt, string title)
    {
      var dialog = new FileStorageSaveDialog
      {
        Title = prompt,
      };

      dialog.SetTitle(title);
      ApplyLastUsedStoreUri(dialog);

      // Read-only filters are left out. A remembered filter that is read-only is not in the
      // filtered sequence, so it is not added as the default.
      EtoFileStorageSiteFilter.SetFilters(dialog, filters.Where(sf => !sf.IsReadOnly), GetLastUsedFilter());
      if (DialogResult.Ok == dialog.ShowDialog(m_parent))
      {
        if (dialog.CurrentFilter is EtoFileStorageSiteFilter currentFilter)
          SetLastUsedFilter(currentFilter.StorageFilter);

        SetLastUsedStoreUri(dialog);

        var uri = new Uri(dialog.FileName);
        return _site.Store(uri);
      }

      return null;
    }

    /// <summary>
    /// Unlike the file dialogs, this one neither reads nor updates the remembered directory. It
    /// returns null on cancel or when no directory is chosen.
    /// </summary>
    public override Uri GetPath(string prompt)
    {
      var dialog = new SelectFolderDialog
      {
        Title = prompt,
      };

      if (dialog.ShowDialog(m_parent) is DialogResult.Ok)
      {
        var path = dialog.Directory;
        if (path is not null)
        {
          var uri = path.ToUri();
          if (uri is not null)
          {
            return uri;
          }
        }
      }

      return null;
    }

    #endregion
  }
}
