/*
 * Maps Uris to files under Rhino's configured search paths and passes the resolved absolute path
 * to the FileStorageSite base for loading, storing, moving and deleting. TryFindRhinoFile resolves
 * paths in two ways. A rooted path must begin with a search path. A relative path is tried under
 * My Documents and then under each search path, and the first existing file wins. Query and
 * QueryFast instead need the Uri to equal a search path exactly. Each operation throws
 * StorageException when the Uri cannot be resolved.
 */
using Eto.Forms;
using Rhino.ApplicationSettings;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Registry;
using Rhino.Runtime.Code.Storage;
using Rhino.Runtime.Code.Storage.Local;
using System;
using System.Collections.Generic;
using System.IO;

namespace RhinoCodePlatform.Rhino3D.Storage
{
  internal sealed class RhinoFilesStorageSite : FileStorageSite
  {
    public RhinoFilesStorageSite()
    { }

    public override StorageSiteIdentity Id { get; } =
      new StorageSiteIdentity("Rhino Files", "teltera.rhinoFiles.file");

    public override bool IsReadOnly { get; } = true;

    public override bool CanOpen<TParent>()
    {
      return false;
    }

    public override ILibrary Query(Uri uri, LanguageSpec languageSpec)
    {
      // The whole path must equal a search path, ignoring case; a prefix is not enough. For
      // example, with the search path C:\Scripts, querying C:\Scripts\lib throws.
      if (TryGetRhinoSearchPath(uri, out string searchPath))
      {
        return base.Query(searchPath.ToUri(), languageSpec);
      }

      throw new StorageException(
        $"Uri is not under rhino search paths ({uri})"
        );
    }

    public override IFastLibrary QueryFast(Uri uri, LanguageSpec languageSpec)
    {
      if (TryGetRhinoSearchPath(uri, out string searchPath))
      {
        return base.QueryFast(searchPath.ToUri(), languageSpec);
      }

      throw new StorageException(
        $"Uri is not under rhino search paths ({uri})"
        );
    }

    public override bool Exists(Uri uri)
    {
      // A rooted path under a search path is accepted without any existence check, so File.Exists
      // is still needed here.
      return TryFindRhinoFile(uri, out var siteFile, out _) && File.Exists(siteFile);
    }

    public override bool IsBaseOf(Uri uri, out Uri baseUri)
    {
      baseUri = null;

      if (TryFindRhinoFile(uri, out _, out string _searchPath))
      {
        // The base Uri is the search path that matched, or My Documents when the file was found
        // there.
        baseUri = _searchPath.ToUri();

        return true;
      }

      return false;
    }

    public override FileStorage Load(Uri uri)
    {
      if (TryFindRhinoFile(uri, out string path, out _))
      {
        return base.Load(path.ToUri());
      }

      throw new StorageException(
        $"File is not under rhino search paths ({uri})"
        );
    }

    public override FileStorage Store(Uri uri)
    {
      // A relative path resolves only to a file that already exists, so storing a new relative
      // file throws. A rooted path under a search path does resolve.
      if (TryFindRhinoFile(uri, out string path, out _))
      {
        return base.Store(path.ToUri());
      }

      throw new StorageException(
        $"File is not under rhino search paths ({uri})"
        );
    }

    public override bool Move(Uri uri, Uri newUri)
    {
      if (TryFindRhinoFile(uri, out string path, out string searchPath))
      {
        // Both Uris must resolve under the search paths, and the search path from the second
        // lookup is not used.
        if (TryFindRhinoFile(newUri, out string newPath, out searchPath))
        {
          return base.Move(path.ToUri(), newPath.ToUri());
        }

        throw new StorageException(
          $"File is not under rhino search paths ({newUri})"
          );
      }

      throw new StorageException(
        $"File is not under rhino search paths ({uri})"
        );
    }

    public override bool Delete(Uri uri)
    {
      if (TryFindRhinoFile(uri, out string path, out _))
      {
        return base.Delete(path.ToUri());
      }

      throw new StorageException(
        $"File is not under rhino search paths ({uri})"
        );
    }

    static bool TryGetRhinoSearchPath(Uri uri, out string siteSearchPath)
    {
      var path = GetPath(uri);

      siteSearchPath = null;

      foreach (var searchPath in GetSearchPaths())
      {
        if (searchPath.Equals(path, StringComparison.InvariantCultureIgnoreCase))
        {
          siteSearchPath = searchPath;
          return true;
        }
      }

      return false;
    }

    static bool TryFindRhinoFile(Uri uri, out string siteFile, out string siteSearchPath)
    {
      var path = GetPath(uri);

      siteFile = null;
      siteSearchPath = null;

      foreach (var searchPath in GetSearchPaths())
      {
        // A rooted path is accepted at the first search path that begins it. For example, the
        // search path C:\Scripts accepts C:\Scripts\a.py.
        if (Path.IsPathRooted(path))
        {
          // we assume we are fine with it
          if (!path.StartsWith(
            searchPath, StringComparison.InvariantCultureIgnoreCase))
          {
            continue;
          }

          siteFile = path;
          siteSearchPath = searchPath;
          return true;
        }
        else
        {
          // try my documents search path
          var _mydocs =
            Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

          var myPath = Path.Combine(_mydocs, path);

          if (File.Exists(myPath))
          {
            siteFile = myPath;
            siteSearchPath = _mydocs;
            return true;
          }

          // try other search paths
          var _path = Path.Combine(searchPath, path);

          if (File.Exists(_path))
          {
            siteFile = _path;
            siteSearchPath = searchPath;
            return true;
          }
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
      // Rooted paths are normalized by GetFullPath, which resolves segments such as "..". Relative
      // paths are returned unchanged for the search-path lookup.
      var path = uri.ExpandPath();

      if (Path.IsPathRooted(path))
      {
        return Path.GetFullPath(path);
      }

      return path;
    }
  }
}
