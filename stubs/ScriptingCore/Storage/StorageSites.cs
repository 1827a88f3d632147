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
    StorageSiteIdentity Id { get; }
    bool CanOpen(Uri uri);
    IStorageSiteLibrary Query(Uri uri, LanguageSpec languageSpec);
    /// <summary>A library of the folder that loads its sub-folders when they are expanded.</summary>
    IFastLibrary QueryFast(Uri uri, LanguageSpec languageSpec);
    bool Move(Uri uri, Uri newUri);
    bool Delete(Uri uri);
    bool Exists(Uri uri);
    /// <summary>The storage object of the uri (nothing is read yet), or null.</summary>
    IStorage CreateStorage(Uri uri);
    /// <summary>The control types the site's dialogs open over.</summary>
    Type[] GetContextTypes();
    IStorageSiteContext<TControl> Open<TControl>(TControl parent, StorageSiteTheme theme);
  }

  /// <summary>A site that answers itself whether its dialogs open over a TParent.</summary>
  interface ISiteOpensOver
  {
    bool CanOpen<TParent>();
  }

  /// <summary>Files and folders on this machine; a folder's codes are its files.</summary>
  public sealed class LocalStorageSite : IStorageSite
  {
    public StorageSiteIdentity Id { get; } = new StorageSiteIdentity("Local Files", "local");

    public IStorage CreateStorage(Uri uri) => CanOpen(uri) ? new FileStorage(uri) : null;

    /// <summary>The site has no dialogs of its own.</summary>
    public Type[] GetContextTypes() => Type.EmptyTypes;

    public IStorageSiteContext<TControl> Open<TControl>(TControl parent, StorageSiteTheme theme) => throw new NotSupportedException();

    public bool CanOpen(Uri uri) => uri.IsAbsoluteUri && uri.IsFile;

    public bool Exists(Uri uri) => CanOpen(uri) && (File.Exists(uri.LocalPath) || Directory.Exists(uri.LocalPath));

    public IFastLibrary QueryFast(Uri uri, LanguageSpec languageSpec) => new StorageSiteMutableFastLibrary<StorageEntry>(this, uri, languageSpec);

    public bool Move(Uri uri, Uri newUri)
    {
      if (Directory.Exists(uri.LocalPath))
        Directory.Move(uri.LocalPath, newUri.LocalPath);
      else
        File.Move(uri.LocalPath, newUri.LocalPath);
      return true;
    }

    public bool Delete(Uri uri)
    {
      if (Directory.Exists(uri.LocalPath))
        Directory.Delete(uri.LocalPath, true);
      else
        File.Delete(uri.LocalPath);
      return true;
    }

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

  public sealed class StorageSiteRegistry : IEnumerable<IStorageSite>
  {
    readonly List<IStorageSite> m_sites = new List<IStorageSite> { new LocalStorageSite() };

    public IEnumerable<IStorageSite> OfUri(Uri uri) => m_sites.Where(s => s.CanOpen(uri)).ToArray();

    /// <summary>The sites whose dialogs open over a TParent.</summary>
    public IEnumerable<IStorageSite> WhereCanOpen<TParent>() =>
      m_sites.Where(s => s is ISiteOpensOver o ? o.CanOpen<TParent>() : s.GetContextTypes().Contains(typeof(TParent))).ToArray();

    public IStorage CreateStorage(Uri uri) => OfUri(uri).Select(s => s.CreateStorage(uri)).FirstOrDefault(s => s is not null);

    public bool TryCreateStorage(Uri uri, out IStorage storage)
    {
      storage = uri is null ? null : CreateStorage(uri);
      return storage is not null;
    }

    /// <summary>The site of local files whose dialogs open over a TParent.</summary>
    public IStorageSite LocalSite<TParent>() => WhereCanOpen<TParent>().FirstOrDefault(s => s.CanOpen(new Uri(System.IO.Path.GetTempPath())));

    public IEnumerator<IStorageSite> GetEnumerator() => m_sites.ToList().GetEnumerator();

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

    public void Register(IStorageSite site) => m_sites.Add(site);

    /// <summary>Registers the site unless one of its identity is registered already.</summary>
    public bool TryRegister(IStorageSite site)
    {
      if (m_sites.Any(s => s.Id.Id == site.Id.Id))
        return false;
      Register(site);
      return true;
    }

    public bool Contains<T>() where T : IStorageSite => m_sites.OfType<T>().Any();

    /// <summary>True when a site that handles the uri finds something there.</summary>
    public bool Exists(Uri uri) => uri is not null && OfUri(uri).Any(s => s.Exists(uri));

    public bool Exists(StorageEntry entry) => Exists(entry?.Uri);

    public bool Exists(ICode code) => Exists(code?.Uri);
  }
}
