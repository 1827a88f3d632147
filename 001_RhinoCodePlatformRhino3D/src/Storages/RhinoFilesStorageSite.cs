/*
 * Offers a read-only file storage site limited to Rhino's configured search paths. Every operation
 * first resolves its `Uri` to a real file or search folder through the static helpers, then hands
 * the resolved path to the `FileStorageSite` base. A `Uri` that does not resolve raises a
 * `StorageException`. The site has no UI: `CanOpen` is false and `Open` throws.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Rhino.ApplicationSettings;
using Rhino.Runtime.Code.Identity;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Storage;
using Rhino.Runtime.Code.Storage.Local;

namespace RhinoCodePlatform.Rhino3D.Storages
{
  public sealed class RhinoFilesStorageSite : FileStorageSite
  {
    public override StorageSiteIdentity Id { get; } = new StorageSiteIdentity("Rhino Files", "teltera.rhinoFiles.file");

    public override bool IsReadOnly { get; } = true;

    #region IStorageSite

    public override bool CanOpen<TParent>()
    {
      return false;
    }

    public override IStorageSiteContext Open<TControl>(TControl parent, StorageSiteTheme theme)
    {
      throw new NotSupportedException();
    }

    public override IStorageSiteLibrary Query(Uri uri, LanguageSpec languageSpec)
    {
      if (TryGetRhinoSearchPath(uri, out var siteSearchPath))
      {
        // `TryGetRhinoSearchPath` accepts only a path equal to a search path, ignoring case; a
        // subfolder of a search path does not match and throws below.
        return base.Query(siteSearchPath.ToUri(), languageSpec);
      }

      throw new StorageException($"Uri is not under rhino search paths ({uri})");
    }

    public override IStorageSiteFastLibrary QueryFast(Uri uri, LanguageSpec languageSpec)
    {
      if (TryGetRhinoSearchPath(uri, out var siteSearchPath))
      {
        return base.QueryFast(siteSearchPath.ToUri(), languageSpec);
      }

      throw new StorageException($"Uri is not under rhino search paths ({uri})");
    }

    public override bool Exists(Uri uri)
    {
      // For rooted paths, the lookup only checks the prefix and not that the file exists, so the
      // separate `File.Exists` check decides the result.
      return TryFindRhinoFile(uri, out var siteFile, out _) && File.Exists(siteFile);
    }

    public override bool IsBaseOf(Uri uri, out Uri baseUri)
    {
      baseUri = null;
      // For a relative file found in the user's Documents folder, the base `Uri` returned is
      // Documents, not a Rhino search path.
      if (TryFindRhinoFile(uri, out _, out var siteSearchPath))
      {
        baseUri = siteSearchPath.ToUri();
        return true;
      }

      return false;
    }

    public override FileStorage Load(Uri uri)
    {
      if (TryFindRhinoFile(uri, out var siteFile, out _))
      {
        return base.Load(siteFile.ToUri());
      }

      throw new StorageException($"File is not under rhino search paths ({uri})");
    }

    public override FileStorage Store(Uri uri)
    {
      if (TryFindRhinoFile(uri, out var siteFile, out _))
      {
        return base.Store(siteFile.ToUri());
      }

      throw new StorageException($"File is not under rhino search paths ({uri})");
    }

    public override bool Move(Uri uri, Uri newUri)
    {
      if (TryFindRhinoFile(uri, out var siteFile, out _))
      {
        // Both the source and the target must resolve, and the source is checked first, so its
        // error is the one reported when both fail.
        if (TryFindRhinoFile(newUri, out var newFile, out _))
        {
          return base.Move(siteFile.ToUri(), newFile.ToUri());
        }

        throw new StorageException($"File is not under rhino search paths ({newUri})");
      }

      throw new StorageException($"File is not under rhino search paths ({uri})");
    }

    public override bool Delete(Uri uri)
    {
      if (TryFindRhinoFile(uri, out var siteFile, out _))
      {
        return base.Delete(siteFile.ToUri());
      }

      throw new StorageException($"File is not under rhino search paths ({uri})");
    }

    #endregion

    #region static

    static bool TryGetRhinoSearchPath(Uri uri, out string siteSearchPath)
    {
      var checkedPath = GetPath(uri);

      siteSearchPath = null;
      foreach (var path in GetSearchPaths())
      {
        if (path.Equals(checkedPath, StringComparison.InvariantCultureIgnoreCase))
        {
          siteSearchPath = path;
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Search paths are tried in order, and the first match wins. A rooted path matches by string
    /// prefix against a search path, ignoring case. A relative path is first tried under Documents
    /// and then under that search path. For example, with "lib/a.py", Documents is chosen whenever
    /// Documents/lib/a.py exists. With no search paths configured, the loop never runs and the
    /// lookup fails, even for files in Documents.
    /// </summary>
    static bool TryFindRhinoFile(Uri uri, out string siteFile, out string siteSearchPath)
    {
      var checkedPath = GetPath(uri);

      siteFile = null;
      siteSearchPath = null;
      foreach (var path in GetSearchPaths())
      {
        if (Path.IsPathRooted(checkedPath))
        {
          if (!checkedPath.StartsWith(path, StringComparison.InvariantCultureIgnoreCase))
            continue;

          siteFile = checkedPath;
          siteSearchPath = path;
          return true;
        }

        // The Documents check sits inside the loop, so it runs again for every search path that
        // comes before a match.
        var mydocsPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        var myFullPath = Path.Combine(mydocsPath, checkedPath);
        if (File.Exists(myFullPath))
        {
          siteFile = myFullPath;
          siteSearchPath = mydocsPath;
          return true;
        }

        var fullPath = Path.Combine(path, checkedPath);
        if (File.Exists(fullPath))
        {
          siteFile = fullPath;
          siteSearchPath = path;
          return true;
        }
      }

      return false;
    }

    static IEnumerable<string> GetSearchPaths()
    {
      return FileSettings.GetSearchPaths();
    }

    static string GetPath(Uri uri)
    {
      string path = uri.ExpandPath();
      // Rooted paths are normalized, which resolves segments such as "..", before the prefix
      // comparison. Relative paths stay as given so they can be joined to each candidate base
      // folder.
      return Path.IsPathRooted(path) ? Path.GetFullPath(path) : path;
    }

    #endregion
  }
}
