// Stands in for the scripting runtime's library proxies: a library kept by its place and language, stored and read back, and the serializer hook for libraries.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Serialization;

namespace Rhino.Runtime.Code.Languages
{
  /// <summary>Writes and reads the libraries a serializer knows.</summary>
  public abstract class LanguageLibrarySerializer
  {
    public abstract bool TryWrite(IWriter writer, ILanguageLibrary data);
    public abstract bool TryRead(IReader reader, out ILanguageLibrary data);
  }

  /// <summary>A stored library known by its base (absolute, or relative to a project) and language.</summary>
  public class LanguageStoredLibraryProxy : ILanguageLibrary, ISerializable
  {
    protected Uri m_base;
    protected LanguageSpec m_spec;
    LanguageStoredLibrary m_library;

    public LanguageSpec LanguageSpec => m_spec;
    public Uri Base => m_base;
    public LibraryEventFilter EventsFilter { get; set; }

    /// <summary>As a library to browse: one path, its base, holding its codes; it raises no changes.</summary>
    public bool Events { get; set; }
    public event Action<ILibrary> Changed { add { } remove { } }
    public IEnumerable<ILibraryPath> GetPaths() => this.GetRootPaths();
    public ILibraryShelf Traverse(ILibraryPath path) => this.TraverseCodes(path);
    public ILibraryShelf Traverse(ILibraryPath path, ILibraryFilter filter) => this.TraverseCodes(path).Filter(filter);
    public string Name => System.IO.Path.GetFileName(m_base.OriginalString.TrimEnd('/', '\\'));

    public LanguageStoredLibraryProxy() { }

    public LanguageStoredLibraryProxy(Uri baseUri, LanguageSpec languageSpec, LanguageStoredLibrary library)
    {
      m_base = baseUri;
      m_spec = languageSpec;
      m_library = library;
    }

    public LanguageStoredLibraryProxy(LanguageStoredLibrary library) : this(library.Uri, library.LanguageSpec, library) { }

    /// <summary>The library itself; a proxy read back serves the codes stored at its base itself.</summary>
    public ILanguageLibrary GetLibrary() => (ILanguageLibrary)m_library ?? this;

    public IEnumerable<ICode> GetCodes() =>
      m_library?.GetCodes()
      ?? (m_base.IsAbsoluteUri ? RhinoCode.StorageSites.OfUri(m_base).FirstOrDefault()?.Query(m_base, m_spec)?.GetCodes() : null)
      ?? Enumerable.Empty<ICode>();

    public IEnumerable<CompileReference> GetReferences(LibraryBuildOptions options) => m_library?.GetReferences(options) ?? Enumerable.Empty<CompileReference>();

    public IEnumerable<CompileSource> GetSources(LibraryBuildOptions options) => m_library?.GetSources(options) ?? Enumerable.Empty<CompileSource>();

    public virtual void Read(IReader reader)
    {
      reader.TryReadString("base", out string uri);
      m_base = new Uri(uri, UriKind.RelativeOrAbsolute);
      reader.TryReadString("language", out string spec);
      LanguageSpec.TryParse(spec, out m_spec);
    }

    public virtual void Write(IWriter writer)
    {
      writer.WriteString("base", m_base.OriginalString);
      writer.WriteString("language", m_spec.ToString());
    }
  }

  /// <summary>An in-memory library kept with its sources.</summary>
  public class LanguageSourceLibraryProxy : ILanguageLibrary, ISerializable
  {
    protected string m_name;
    protected LanguageSpec m_spec;
    List<LibrarySourceEntry> m_entries = new List<LibrarySourceEntry>();
    LanguageSourceLibrary m_library;

    public LanguageSpec LanguageSpec => m_spec;
    public string Name => m_name;
    public Uri Base => RhinoCode.Base;
    public LibraryEventFilter EventsFilter { get; set; }

    /// <summary>As a library to browse: one path, its base, holding its codes; it raises no changes.</summary>
    public bool Events { get; set; }
    public event Action<ILibrary> Changed { add { } remove { } }
    public IEnumerable<ILibraryPath> GetPaths() => this.GetRootPaths();
    public ILibraryShelf Traverse(ILibraryPath path) => this.TraverseCodes(path);
    public ILibraryShelf Traverse(ILibraryPath path, ILibraryFilter filter) => this.TraverseCodes(path).Filter(filter);

    public LanguageSourceLibraryProxy() { }

    public LanguageSourceLibraryProxy(string name, LanguageSpec languageSpec, LanguageSourceLibrary library)
    {
      m_name = name;
      m_spec = languageSpec;
      m_library = library;
      m_entries = library.GetCodes().ToList();
    }

    public LanguageSourceLibraryProxy(LanguageSourceLibrary library) : this(library.Name, library.LanguageSpec, library) { }

    /// <summary>The library itself; a proxy read back serves its sources itself.</summary>
    public ILanguageLibrary GetLibrary() => (ILanguageLibrary)m_library ?? this;

    public IEnumerable<ICode> GetCodes() => m_entries;

    public IEnumerable<CompileReference> GetReferences(LibraryBuildOptions options) => m_library?.GetReferences(options) ?? Enumerable.Empty<CompileReference>();

    public IEnumerable<CompileSource> GetSources(LibraryBuildOptions options) => m_entries.Select(e => new CompileSource(e.Text, e.Uri));

    public virtual void Read(IReader reader)
    {
      reader.TryReadString("name", out m_name);
      reader.TryReadString("language", out string spec);
      LanguageSpec.TryParse(spec, out m_spec);
      reader.TryReadArray("sources", out SourceEntry[] entries);
      m_entries = (entries ?? Array.Empty<SourceEntry>()).Select(e => new LibrarySourceEntry(e.Uri, e.Text)).ToList();
    }

    public virtual void Write(IWriter writer)
    {
      writer.WriteString("name", m_name);
      writer.WriteString("language", m_spec.ToString());
      writer.WriteArray("sources", m_entries.Select(e => new SourceEntry(e.Uri, e.Text.ToString())));
    }

    sealed class SourceEntry : ISerializable
    {
      public Uri Uri { get; private set; }
      public string Text { get; private set; }

      [DataConstructor]
      SourceEntry() { }

      public SourceEntry(Uri uri, string text)
      {
        Uri = uri;
        Text = text;
      }

      public void Read(IReader reader)
      {
        reader.TryReadString("uri", out string uri);
        Uri = new Uri(uri, UriKind.RelativeOrAbsolute);
        reader.TryReadString("text", out string text);
        Text = text;
      }

      public void Write(IWriter writer)
      {
        writer.WriteString("uri", Uri.OriginalString);
        writer.WriteString("text", Text);
      }
    }
  }
}
