// Stands in for the scripting runtime's storage entries and libraries: a titled uri with the language its extension names, and the entries under a base uri.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Serialization;

namespace Rhino.Runtime.Code
{
  public interface ILibrary : Storage.IStorageSiteLibrary
  {
    Uri Base { get; }
    LanguageSpec LanguageSpec { get; }
    /// <summary>The library's paths, its root first.</summary>
    IEnumerable<ILibraryPath> GetPaths();
    ILibraryShelf Traverse(ILibraryPath path);
    ILibraryShelf Traverse(ILibraryPath path, ILibraryFilter filter);
    /// <summary>Raised on a change while Events is on.</summary>
    event Action<ILibrary> Changed;
    bool Events { get; set; }
    LibraryEventFilter EventsFilter { get; set; }
  }
}

namespace Rhino.Runtime.Code.Storage
{
  /// <summary>
  /// A stored item known by its uri, and the template of the code it holds; two entries of the same uri are equal,
  /// and so is a code of that uri.
  /// </summary>
  public class StorageEntry : Template, ISerializable, ICode
  {
    /// <summary>As a code: an entry without text of its own reads it from the storage the sites make for its uri.</summary>
    Text.TextContainer ICode.Text => new Text.TextContainer(ReadText() ?? string.Empty);

    public StorageEntry() { Id = Guid.NewGuid(); }

    /// <summary>An entry holding the code's text, title and language, at the code's uri or the one given.</summary>
    public StorageEntry(ICode code) : this(code, code.Uri) { }

    public StorageEntry(ICode code, Uri uri) : this()
    {
      Text = code.Text;
      Uri = uri;
      Title = code.Title;
      LanguageSpec = code.LanguageSpec;
    }

    public StorageEntry(Uri uri) : this()
    {
      Uri = uri;
      Title = uri is null ? null : Path.GetFileName(uri.LocalPath);
      SetLanguageSpec();
    }

    public static bool TryCreate(Uri uri, out StorageEntry entry)
    {
      entry = uri is not null && uri.IsAbsoluteUri ? new StorageEntry(uri) : null;
      return entry is not null;
    }

    public bool HasUri() => Uri is not null;

    /// <summary>The language of a registered language whose extension the uri ends in, else any.</summary>
    protected override void SetLanguageSpec()
    {
      LanguageSpec = Uri is null ? LanguageSpec.Any : RhinoCode.Languages.SpecOfExtension(Path.GetExtension(Uri.AbsolutePath)) ?? LanguageSpec.Any;
    }

    public override void Read(IReader reader)
    {
      this.ReadTitle(reader, "title");
      this.ReadUri(reader, "uri");
      SetLanguageSpec();
    }

    public override void Write(IWriter writer)
    {
      this.WriteTitle(writer, "title");
      this.WriteUri(writer, "uri");
    }

    string ReadText() =>
      Text ?? (Uri is not null && RhinoCode.StorageSites.CreateStorage(Uri) is { } storage ? StorageCharData.GetCharacters(storage.Load().Data, null) : null);

    /// <summary>The language its uri names, asked again when forced or still unknown.</summary>
    public LanguageSpec QuerySpec(bool force)
    {
      if (force || LanguageSpec == LanguageSpec.Any)
        SetLanguageSpec();
      return LanguageSpec;
    }

    /// <summary>The code of the entry's language, with the entry's text, or else loaded from (and kept on) the storage the sites make for its uri.</summary>
    public override Code CreateCode()
    {
      if (Text is null && Uri is not null && RhinoCode.StorageSites.CreateStorage(Uri) is { } storage)
      {
        var code = (RhinoCode.Languages.QueryLatest(LanguageSpec) ?? throw new Registry.LanguageMissingException(LanguageSpec)).CreateCode();
        code.Load(storage);
        return code;
      }
      Text = ReadText();
      return base.CreateCode();
    }

    public override bool Equals(object obj) =>
      obj is StorageEntry e ? Uri == e.Uri && Uri is not null : obj is ICode c && Uri is not null && Uri == c.Uri;

    public override int GetHashCode() => Uri?.GetHashCode() ?? 0;

    public override string ToString() => Title ?? Uri?.ToString();
  }

  public static class StorageEntryExtensions
  {
    public static void ReadTitle(this StorageEntry entry, IReader reader, string key)
    {
      if (reader.TryReadString(key, out var title))
        entry.Title = title;
    }

    public static void ReadUri(this StorageEntry entry, IReader reader, string key)
    {
      if (reader.TryReadString(key, out var uri) && Uri.TryCreate(uri, UriKind.Absolute, out var u))
        entry.Uri = u;
    }

    public static void WriteTitle(this StorageEntry entry, IWriter writer, string key) => writer.WriteString(key, entry.Title);

    public static void WriteUri(this StorageEntry entry, IWriter writer, string key) => writer.WriteString(key, entry.Uri?.ToString());
  }

  /// <summary>The entries under a base uri.</summary>
  public abstract class Library<TEntry> : ILibrary where TEntry : StorageEntry
  {
    public Uri Base { get; }
    public LanguageSpec LanguageSpec { get; }

    protected Library(Uri baseUri, LanguageSpec langSpec)
    {
      Base = baseUri;
      LanguageSpec = langSpec;
    }

    public virtual IEnumerable<TEntry> GetEntries() => Enumerable.Empty<TEntry>();

    public bool Events { get; set; }
    public LibraryEventFilter EventsFilter { get; set; }

    public event Action<ILibrary> Changed;

    protected void OnChanged()
    {
      if (Events)
        Changed?.Invoke(this);
    }

    /// <summary>One path, the base.</summary>
    public IEnumerable<ILibraryPath> GetPaths() => new ILibraryPath[] { new LibraryPath(Base, LanguageSpec, true) };

    /// <summary>The entries whose uri sits directly in the path's folder.</summary>
    public virtual ILibraryShelf Traverse(ILibraryPath path)
    {
      var folder = path.ToAbsolute(this).ToDirectoryUri();
      return new LibraryShelf<ILibraryPath, TEntry>(Enumerable.Empty<ILibraryPath>(), GetEntries().Where(e => e.Uri is not null && e.Uri.GetParentUri() == folder));
    }

    public ILibraryShelf Traverse(ILibraryPath path, ILibraryFilter filter) =>
      new LibraryShelf<ILibraryPath, ICode>(Traverse(path).GetPaths(), Traverse(path).GetCodes()).Filter(filter);

    public IEnumerable<ICode> GetCodes() =>
      GetEntries().Where(e => e.Uri.IsFile && File.Exists(e.Uri.LocalPath)).Select(e => (ICode)new LibrarySourceEntry(e.Uri, File.ReadAllText(e.Uri.LocalPath)));
  }

  /// <summary>The files of a folder, those of the library's language only unless it is any.</summary>
  public abstract class DirectoryLibrary<TEntry> : Library<TEntry> where TEntry : StorageEntry
  {
    public string BasePath { get; private set; }

    protected DirectoryLibrary(Uri baseUri, LanguageSpec langSpec) : base(baseUri, langSpec) { }

    protected void UpdateBasePath()
    {
      BasePath = Base.LocalPath.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
    }

    protected abstract TEntry CreateEntry(Uri path);

    public override IEnumerable<TEntry> GetEntries() =>
      Directory.GetFiles(Base.LocalPath).OrderBy(p => p, StringComparer.Ordinal)
        .Select(p => CreateEntry(new Uri(p)))
        .Where(e => LanguageSpec == LanguageSpec.Any || LanguageSpec.Matches(e.LanguageSpec));
  }

  public sealed class LibraryException : Exception
  {
    public LibraryException(string message) : base(message) { }
  }
}
