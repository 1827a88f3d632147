/*
 * Wraps extension-based storage filters as Eto file dialog filters and installs them on a dialog.
 * Each wrapper takes its display name from the filter's description and its extensions with a
 * leading dot added. Equality and hashing delegate to the wrapped storage filter, so the HashSet
 * in SetFilters merges wrappers of equal filters and each filter appears only once.
 */
using Eto.Forms;
using Rhino.Runtime.Code.Storage;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RhinoCodePlatform.Rhino3D.Storage
{
  internal sealed class FileStorageSiteFilter :
    FileFilter, IEquatable<FileStorageSiteFilter>
  {
    public static void SetFilter(FileDialog dialog, IStorageFilter filter)
    {
      dialog.Filters.Clear();

      if (filter is StorageUriExtensionFilter uriExt)
      {
        dialog.Filters.Add(new FileStorageSiteFilter(uriExt));
      }
    }

    public static void SetFilters(
      FileDialog dialog,
      IEnumerable<IStorageFilter> filters,
      IStorageFilter defaultFilter)
    {
      // The set compares wrappers through StorageFilter, so the default filter added first is not
      // repeated when the loop reaches it.
      var fileFilters = new HashSet<FileStorageSiteFilter>();

      // put the default filter first
      if (defaultFilter is StorageUriExtensionFilter defExtFilter &&
        filters.Contains(defaultFilter))
      {
        fileFilters.Add(new FileStorageSiteFilter(defExtFilter));
      }

      // Filters that are not extension-based are skipped because they have no extensions to show.
      foreach (var filter in filters.OfType<StorageUriExtensionFilter>())
      {
        fileFilters.Add(new FileStorageSiteFilter(filter));
      }

      dialog.Filters.Clear();

      foreach (var filer in fileFilters)
      {
        dialog.Filters.Add(filer);
      }
    }

    public StorageUriExtensionFilter StorageFilter { get; }

    public FileStorageSiteFilter(StorageUriExtensionFilter filter)
    {
      if (filter is null) { throw new ArgumentNullException(nameof(filter)); }

      StorageFilter = filter;

      Name = filter.Description;
      // For example, the extension "py" becomes ".py". The code expects extensions to be stored
      // without a leading dot.
      Extensions = filter.Extensions.Select(ext => $".{ext}").ToArray();
    }

    #region Equals

    public bool Equals(FileStorageSiteFilter other)
    {
      if (other is null) { return false; }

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

    #endregion
  }
}
