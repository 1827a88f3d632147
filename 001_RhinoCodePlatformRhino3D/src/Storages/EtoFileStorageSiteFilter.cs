/*
 * Wraps a storage extension filter as an Eto file-dialog filter. The dialog shows the filter's
 * description and its extensions with a leading dot. Equality and hashing come from the wrapped
 * storage filter, so wrappers built separately around equal filters are treated as one. The static
 * helpers replace a dialog's filters with wrappers for one filter or for a set of filters.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Eto.Forms;

using Rhino.Runtime.Code.Storage;
using Rhino.Runtime.InProcess;

namespace RhinoCodePlatform.Rhino3D.Storages
{
  /// <summary>
  /// Represents an FileDialog filter
  /// Note to clone it will not keep a reference to predicate.
  /// </summary>
  public sealed class EtoFileStorageSiteFilter : FileFilter, IEquatable<EtoFileStorageSiteFilter>
  {
    public static void SetFilter(FileDialog dialog, IStorageFilter filter)
    {
      // Any filter that is not an extension filter leaves the dialog with no filters at all, since
      // the old ones are cleared first.
      dialog.Filters.Clear();

      if (filter is IStorageExtensionFilter extensionFilter)
        dialog.Filters.Add(new EtoFileStorageSiteFilter(extensionFilter));
    }

    public static void SetFilters(FileDialog dialog, IEnumerable<IStorageFilter> filters, IStorageFilter defaultFilter)
    {
      // filter can be clone so we use supported extensions as equatable not the whole predicate.
      var temp = new HashSet<EtoFileStorageSiteFilter>();

      // ensure default filter is added and first.
      if (defaultFilter is IStorageExtensionFilter defaultExtensionFilter)
      {
        // The default is added only when it is still in the offered list, so a filter remembered
        // from another dialog does not show up here.
        if (filters.Contains(defaultFilter))
          temp.Add(new EtoFileStorageSiteFilter(defaultExtensionFilter));
      }

      foreach (var filter in filters.OfType<IStorageExtensionFilter>())
      {
        // Adding to the set skips wrappers equal to one already present, including the default
        // added above, so nothing appears twice. Filters that are not extension filters are
        // dropped.
        temp.Add(new EtoFileStorageSiteFilter(filter));
      }

      dialog.Filters.Clear();

      foreach (var filter in temp)
      {
        dialog.Filters.Add(filter);
      }
    }

    public IStorageExtensionFilter StorageFilter { get; }

    public EtoFileStorageSiteFilter(IStorageExtensionFilter filter)
    {
      if (filter is null)
        throw new ArgumentNullException(nameof(filter));

      StorageFilter = filter;

      Name = filter.Description;
      // Storage extensions are stored without the dot; for example "py" becomes ".py" for the
      // dialog.
      Extensions = filter.Extensions.Select(ext => $".{ext}").ToArray();
    }

    public bool Equals(EtoFileStorageSiteFilter other)
    {
      if (other is null)
        return false;

      // Two wrappers are equal when their storage filters are equal, whatever name or extension
      // list each wrapper holds.
      return StorageFilter.Equals(other.StorageFilter);
    }

    public override bool Equals(object obj) => Equals(obj as EtoFileStorageSiteFilter);
    public override int GetHashCode() => StorageFilter.GetHashCode();

    public override string ToString() => $"FileStorageSiteFilter {StorageFilter.Description}";
  }
}
