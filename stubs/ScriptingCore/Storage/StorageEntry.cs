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
  }
}

namespace Rhino.Runtime.Code.Storage
{
  /// <summary>A stored item known by its uri; two entries of the same uri are equal, and so is a code of that uri.</summary>
  public class StorageEntry : ISerializable
  {
    public string Title { get; set; }
    public Uri Uri { get; set; }
    public LanguageSpec LanguageSpec { get; private set; } = LanguageSpec.Any;

    public StorageEntry() { }

    public StorageEntry(Uri uri)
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
    protected void SetLanguageSpec()
    {
      LanguageSpec = Uri is null ? LanguageSpec.Any : RhinoCode.Languages.SpecOfExtension(Path.GetExtension(Uri.AbsolutePath)) ?? LanguageSpec.Any;
    }

    public virtual void Read(IReader reader)
    {
      this.ReadTitle(reader, "title");
      this.ReadUri(reader, "uri");
      SetLanguageSpec();
    }

    public virtual void Write(IWriter writer)
    {
      this.WriteTitle(writer, "title");
      this.WriteUri(writer, "uri");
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
