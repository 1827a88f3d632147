// Stands in for the scripting runtime's storage queries: the library a site finds at a uri, a uri's storage and its endpoint title.
using System;
using System.IO;
using System.Linq;
using Rhino.Runtime.Code.Languages;

namespace Rhino.Runtime.Code.Storage
{
  public static class StorageQueries
  {
    /// <summary>The library of the first site that handles the uri and finds something there.</summary>
    public static bool TryQuerySites(this StorageSiteRegistry registry, Uri uri, LanguageSpec languageSpec, out IStorageSiteLibrary library)
    {
      library = uri is null ? null : registry.OfUri(uri).Select(s => s.Query(uri, languageSpec)).FirstOrDefault(l => l is not null);
      return library is not null;
    }

    /// <summary>The storage of a file uri.</summary>
    public static IStorage GetStorage(this Uri uri) =>
      uri is not null && uri.IsAbsoluteUri && uri.IsFile ? new FileStorage(uri) : throw new StorageSiteException($"No storage for {uri}", uri);

    /// <summary>The storage a registered site makes of the uri, if any.</summary>
    public static bool TryGetStorage(this Uri uri, out IStorage storage)
    {
      storage = uri is not null && uri.IsAbsoluteUri ? RhinoCode.StorageSites.CreateStorage(uri) : null;
      return storage is not null;
    }

    /// <summary>The last segment of the uri without its extension and separators ("lib" of "file:///a/lib/").</summary>
    public static string GetEndpointTitleNoSeparator(this Uri uri)
    {
      string path = uri.IsAbsoluteUri ? Uri.UnescapeDataString(uri.AbsolutePath) : uri.OriginalString;
      return Path.GetFileNameWithoutExtension(path.TrimEnd('/', '\\'));
    }
  }
}
