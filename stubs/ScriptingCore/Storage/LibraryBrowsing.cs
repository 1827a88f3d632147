// Stands in for the scripting runtime's library browsing: the paths of a library, the shelf of paths and codes under one of them, filters, and fast libraries that load a folder when asked.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Storage;

namespace Rhino.Runtime.Code
{
  /// <summary>What a filtered traverse keeps.</summary>
  public interface ILibraryFilter
  {
    bool Passes(ILibraryPath path);
    bool Passes(ICode code);
  }

  /// <summary>The paths and codes directly under one path of a library.</summary>
  public interface ILibraryShelf
  {
    IEnumerable<ILibraryPath> GetPaths();
    IEnumerable<ICode> GetCodes();
  }

  public class LibraryShelf<TPath, TCode> : ILibraryShelf
    where TPath : ILibraryPath
    where TCode : ICode
  {
    public IEnumerable<TPath> Paths { get; }
    public IEnumerable<TCode> Codes { get; }

    public LibraryShelf(IEnumerable<TPath> paths, IEnumerable<TCode> codes)
    {
      Paths = paths.ToArray();
      Codes = codes.ToArray();
    }

    /// <summary>The shelf less what the filter does not pass.</summary>
    public LibraryShelf<TPath, TCode> Filter(ILibraryFilter filter) =>
      filter is null ? this : new LibraryShelf<TPath, TCode>(Paths.Where(p => filter.Passes(p)), Codes.Where(c => filter.Passes(c)));

    public IEnumerable<ILibraryPath> GetPaths() => Paths.Cast<ILibraryPath>();

    public IEnumerable<ICode> GetCodes() => Codes.Cast<ICode>();
  }

  /// <summary>A folder of a library.</summary>
  public sealed class LibraryPath : ILibraryPath, IEquatable<LibraryPath>
  {
    public Uri Uri { get; }
    public LanguageSpec LanguageSpec { get; }
    public bool IsRoot { get; }

    public LibraryPath(Uri uri, LanguageSpec languageSpec, bool isRoot = false)
    {
      Uri = uri;
      LanguageSpec = languageSpec ?? LanguageSpec.Any;
      IsRoot = isRoot;
    }

    public bool Equals(LibraryPath other) => other is not null && Uri.Equals(other.Uri);

    public override bool Equals(object obj) => Equals(obj as LibraryPath);

    public override int GetHashCode() => Uri.GetHashCode();

    public override string ToString() => Uri.ToString();
  }

  /// <summary>A library whose folders are loaded one at a time, when expanded.</summary>
  public interface IFastLibrary : ILibrary
  {
    bool IsExpanded(ILibraryPath path);
    void Expand(ILibraryPath path);
    void Expand(ILibraryPath path, ILibraryFilter filter);
    void Reduce(ILibraryPath path);
  }

  public static class LibraryPathExtensions
  {
    /// <summary>A language library's one path, its base.</summary>
    public static IEnumerable<ILibraryPath> GetRootPaths(this ILanguageLibrary library) =>
      new ILibraryPath[] { new LibraryPath(library.Base, library.LanguageSpec, true) };

    /// <summary>A language library keeps its codes in one list: its root holds them all, other paths none.</summary>
    public static LibraryShelf<ILibraryPath, ICode> TraverseCodes(this ILanguageLibrary library, ILibraryPath path) =>
      new LibraryShelf<ILibraryPath, ICode>(Enumerable.Empty<ILibraryPath>(), path.IsRoot ? library.GetCodes() : Enumerable.Empty<ICode>());

    /// <summary>The path's uri, made absolute against the library's base when relative.</summary>
    public static Uri ToAbsolute(this ILibraryPath path, ILibrary library) =>
      path.Uri.IsAbsoluteUri ? path.Uri : new Uri(library.Base, path.Uri);
  }
}

namespace Rhino.Runtime.Code.Storage
{
  /// <summary>
  /// A library over a folder of a storage site: each folder is asked of the site when it is expanded and kept
  /// until reduced; codes are added, moved and removed through the site.
  /// </summary>
  public class StorageSiteMutableFastLibrary<TEntry> : IStorageSiteMutableLibrary, IFastLibrary
    where TEntry : StorageEntry
  {
    readonly Dictionary<Uri, LibraryShelf<ILibraryPath, TEntry>> m_shelves = new Dictionary<Uri, LibraryShelf<ILibraryPath, TEntry>>();
    readonly LibraryPath m_root;

    public IStorageSite Site { get; }
    public Uri Base { get; }
    public LanguageSpec LanguageSpec { get; }
    public bool IsReadOnly { get; }
    public bool Events { get; set; }
    public LibraryEventFilter EventsFilter { get; set; }

    public event Action<ILibrary> Changed;

    public StorageSiteMutableFastLibrary(IStorageSite site, Uri directory, LanguageSpec languageSpec, bool isReadOnly = false)
    {
      Site = site;
      Base = directory.ToDirectoryUri();
      LanguageSpec = languageSpec ?? LanguageSpec.Any;
      IsReadOnly = isReadOnly;
      m_root = new LibraryPath(Base, LanguageSpec, true);
    }

    /// <summary>The entry of a file the site lists; by default the file as a storage entry.</summary>
    protected virtual TEntry CreateEntry(ICode code) => (TEntry)new StorageEntry(code.Uri);

    public IEnumerable<ILibraryPath> GetPaths() => new ILibraryPath[] { m_root };

    public bool IsExpanded(ILibraryPath path) => m_shelves.ContainsKey(path.ToAbsolute(this).ToDirectoryUri());

    public void Expand(ILibraryPath path) => m_shelves[path.ToAbsolute(this).ToDirectoryUri()] = Load(path.ToAbsolute(this));

    public void Expand(ILibraryPath path, ILibraryFilter filter) => m_shelves[path.ToAbsolute(this).ToDirectoryUri()] = Load(path.ToAbsolute(this)).Filter(filter);

    public void Reduce(ILibraryPath path) => m_shelves.Remove(path.ToAbsolute(this).ToDirectoryUri());

    /// <summary>A folder not expanded yet is loaded now.</summary>
    public ILibraryShelf Traverse(ILibraryPath path)
    {
      var uri = path.ToAbsolute(this).ToDirectoryUri();
      if (!m_shelves.TryGetValue(uri, out var shelf))
        m_shelves[uri] = shelf = Load(uri);
      return shelf;
    }

    public ILibraryShelf Traverse(ILibraryPath path, ILibraryFilter filter) => ((LibraryShelf<ILibraryPath, TEntry>)Traverse(path)).Filter(filter);

    public IEnumerable<ICode> GetCodes() => Traverse(m_root).GetCodes();

    /// <summary>The sub-folders of the folder and the files of the library's language in it.</summary>
    LibraryShelf<ILibraryPath, TEntry> Load(Uri folder)
    {
      var paths = new List<ILibraryPath>();
      var entries = new List<TEntry>();
      if (folder.IsFile && Directory.Exists(folder.LocalPath))
      {
        foreach (var dir in Directory.GetDirectories(folder.LocalPath).OrderBy(d => d, StringComparer.Ordinal))
          paths.Add(new LibraryPath(new Uri(dir).ToDirectoryUri(), LanguageSpec));
      }
      if (Site.Query(folder, LanguageSpec) is { } library)
      {
        foreach (var code in library.GetCodes())
        {
          var entry = CreateEntry(code);
          if (LanguageSpec == LanguageSpec.Any || LanguageSpec.Matches(entry.LanguageSpec))
            entries.Add(entry);
        }
      }
      return new LibraryShelf<ILibraryPath, TEntry>(paths, entries);
    }

    /// <summary>Writes the code's text into the library's base under its title.</summary>
    public void Add(ICode code)
    {
      var uri = code.Uri is { IsAbsoluteUri: true } u && Base.IsBaseOf(u) ? u : new Uri(Base, Uri.EscapeDataString(code.Title));
      Site.CreateStorage(uri).Store(new StorageCharData(code.Text));
      OnChanged(uri);
    }

    public bool Move(Uri source, Uri target)
    {
      if (!Site.Move(source, target))
        return false;
      OnChanged(source);
      return true;
    }

    public bool Remove(Uri uri)
    {
      if (!Site.Delete(uri))
        return false;
      OnChanged(uri);
      return true;
    }

    /// <summary>The folder of the changed uri is loaded again on its next traverse.</summary>
    void OnChanged(Uri uri)
    {
      m_shelves.Remove(uri.GetParentUri());
      if (Events)
        Changed?.Invoke(this);
    }
  }

  /// <summary>A fast library that is not changed through the editor.</summary>
  public class StoredFastLibrary<TEntry> : StorageSiteMutableFastLibrary<TEntry>
    where TEntry : StorageEntry
  {
    public StoredFastLibrary(IStorageSite site, Uri directory, LanguageSpec languageSpec) : base(site, directory, languageSpec, true) { }
  }

  public static class LibraryUris
  {
    /// <summary>The uri with a trailing separator, so uris relative to it resolve inside it.</summary>
    public static Uri ToDirectoryUri(this Uri uri) =>
      uri.IsAbsoluteUri && !uri.AbsolutePath.EndsWith("/") ? new Uri(uri.AbsoluteUri + "/") : uri;
  }
}
