// Stands in for the scripting runtime's storage sites: the local file system, asked for the codes at a path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Rhino.Runtime.Code.Languages;

namespace Rhino.Runtime.Code.Storage
{
  public interface IStorageSiteLibrary
  {
    IEnumerable<ICode> GetCodes();
  }

  public interface IStorageSite
  {
    bool CanOpen(Uri uri);
    IStorageSiteLibrary Query(Uri uri, LanguageSpec languageSpec);
  }

  /// <summary>Files and folders on this machine; a folder's codes are its files.</summary>
  public sealed class LocalStorageSite : IStorageSite
  {
    public bool CanOpen(Uri uri) => uri.IsAbsoluteUri && uri.IsFile;

    public IStorageSiteLibrary Query(Uri uri, LanguageSpec languageSpec)
    {
      var path = uri.LocalPath;
      if (File.Exists(path))
        return new FileLibrary(new[] { path });
      if (Directory.Exists(path))
        return new FileLibrary(Directory.GetFiles(path));
      return null;
    }

    sealed class FileLibrary : IStorageSiteLibrary
    {
      readonly string[] m_paths;

      public FileLibrary(string[] paths) { m_paths = paths; }

      public IEnumerable<ICode> GetCodes() => m_paths.Select(p => new LibrarySourceEntry(new Uri(p), File.ReadAllText(p)));
    }
  }

  public sealed class StorageSiteRegistry
  {
    readonly List<IStorageSite> m_sites = new List<IStorageSite> { new LocalStorageSite() };

    public IEnumerable<IStorageSite> OfUri(Uri uri) => m_sites.Where(s => s.CanOpen(uri)).ToArray();
  }
}
