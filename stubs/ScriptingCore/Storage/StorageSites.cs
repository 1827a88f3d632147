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
    bool Exists(Uri uri);
  }

  /// <summary>Files and folders on this machine; a folder's codes are its files.</summary>
  public sealed class LocalStorageSite : IStorageSite
  {
    public bool CanOpen(Uri uri) => uri.IsAbsoluteUri && uri.IsFile;

    public bool Exists(Uri uri) => CanOpen(uri) && (File.Exists(uri.LocalPath) || Directory.Exists(uri.LocalPath));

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

    public void Register(IStorageSite site) => m_sites.Add(site);

    public bool Contains<T>() where T : IStorageSite => m_sites.OfType<T>().Any();

    /// <summary>True when a site that handles the uri finds something there.</summary>
    public bool Exists(Uri uri) => uri is not null && OfUri(uri).Any(s => s.Exists(uri));

    public bool Exists(StorageEntry entry) => Exists(entry?.Uri);

    public bool Exists(ICode code) => Exists(code?.Uri);
  }
}
