// Stands in for the scripting runtime's code libraries: folders of source files a code can build with.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Text;

namespace Rhino.Runtime.Code.Languages
{
  /// <summary>One source file of a library.</summary>
  public sealed class LibrarySourceEntry : ICode
  {
    public Guid Id { get; } = Guid.NewGuid();
    public Uri Uri { get; }
    public string Title => System.IO.Path.GetFileName(Uri.LocalPath);
    public TextContainer Text { get; }
    /// <summary>The language registered for the file's extension; Any when none is.</summary>
    public LanguageSpec LanguageSpec => RhinoCode.Languages.SpecOfExtension(Storage.UriExtensions.GetEndpointExt(Uri)) ?? LanguageSpec.Any;
    public Guid EnvironId => Guid.Empty;
    public IEnumerable<Param> Inputs => Enumerable.Empty<Param>();
    public IEnumerable<Param> Outputs => Enumerable.Empty<Param>();

    public LibrarySourceEntry(Uri uri, string text)
    {
      Uri = uri;
      Text = new TextContainer(text);
    }
  }

  /// <summary>A library of a language; its base is where it lives (in-memory libraries live at the runtime's base).</summary>
  public interface ILanguageLibrary : ILibrary
  {
    string Name { get; }
    IEnumerable<CompileReference> GetReferences(LibraryBuildOptions options);
    IEnumerable<CompileSource> GetSources(LibraryBuildOptions options);
  }

  /// <summary>A library stored in a folder.</summary>
  public abstract class LanguageStoredLibrary : ILanguageLibrary
  {
    public LanguageSpec LanguageSpec { get; }
    public Uri Uri { get; }
    public string Name => System.IO.Path.GetFileName(Uri.LocalPath.TrimEnd('/', '\\'));
    public Uri Base => Uri;
    public LibraryEventFilter EventsFilter { get; set; }

    /// <summary>As a library to browse: one path, its base, holding its codes; it raises no changes.</summary>
    public bool Events { get; set; }
    public event Action<ILibrary> Changed { add { } remove { } }
    public IEnumerable<ILibraryPath> GetPaths() => this.GetRootPaths();
    public ILibraryShelf Traverse(ILibraryPath path) => this.TraverseCodes(path);
    public ILibraryShelf Traverse(ILibraryPath path, ILibraryFilter filter) => this.TraverseCodes(path).Filter(filter);

    protected LanguageStoredLibrary(LanguageSpec languageSpec, Uri uri)
    {
      LanguageSpec = languageSpec;
      Uri = uri;
    }

    public IEnumerable<ICode> GetCodes() =>
      RhinoCode.StorageSites.OfUri(Uri).FirstOrDefault()?.Query(Uri, LanguageSpec)?.GetCodes() ?? Enumerable.Empty<ICode>();

    public abstract LanguageSourceLibrary CreateSourceLibrary();

    public virtual IEnumerable<CompileReference> GetReferences(LibraryBuildOptions options) => Enumerable.Empty<CompileReference>();

    public virtual IEnumerable<CompileSource> GetSources(LibraryBuildOptions options) => GetCodes().Select(c => new CompileSource(c.Text, c.Uri));
  }

  /// <summary>The sources of a library, held in memory.</summary>
  public abstract class LanguageSourceLibrary : ILanguageLibrary
  {
    readonly List<LibrarySourceEntry> m_entries = new List<LibrarySourceEntry>();

    public LanguageSpec LanguageSpec { get; }
    public string Name { get; }
    public Uri Base => RhinoCode.Base;
    public LibraryEventFilter EventsFilter { get; set; }

    /// <summary>As a library to browse: one path, its base, holding its codes; it raises no changes.</summary>
    public bool Events { get; set; }
    public event Action<ILibrary> Changed { add { } remove { } }
    public IEnumerable<ILibraryPath> GetPaths() => this.GetRootPaths();
    public ILibraryShelf Traverse(ILibraryPath path) => this.TraverseCodes(path);
    public ILibraryShelf Traverse(ILibraryPath path, ILibraryFilter filter) => this.TraverseCodes(path).Filter(filter);

    protected LanguageSourceLibrary(LanguageSpec languageSpec, string name)
    {
      LanguageSpec = languageSpec;
      Name = name;
    }

    protected LanguageSourceLibrary(LanguageSpec languageSpec, ILanguageLibrary library) : this(languageSpec, library.Name)
    {
      m_entries.AddRange(library.GetCodes().Select(c => new LibrarySourceEntry(c.Uri, c.Text)));
    }

    public IEnumerable<LibrarySourceEntry> GetCodes() => m_entries;

    public void Add(ICode code) => m_entries.Add(new LibrarySourceEntry(code.Uri, code.Text));

    IEnumerable<ICode> Storage.IStorageSiteLibrary.GetCodes() => m_entries;

    public virtual IEnumerable<CompileReference> GetReferences(LibraryBuildOptions options) => Enumerable.Empty<CompileReference>();

    public virtual IEnumerable<CompileSource> GetSources(LibraryBuildOptions options) => m_entries.Select(e => new CompileSource(e.Text, e.Uri));
  }

  public abstract class CSharpLibrary : LanguageStoredLibrary
  {
    protected CSharpLibrary(LanguageSpec csharpSpec, Uri uri) : base(csharpSpec, uri) { }
  }

  public abstract class CSharpSourceLibrary : LanguageSourceLibrary
  {
    protected CSharpSourceLibrary(LanguageSpec csharpSpec, string name) : base(csharpSpec, name) { }

    protected CSharpSourceLibrary(LanguageSpec csharpSpec, ILanguageLibrary library) : base(csharpSpec, library) { }
  }

  /// <summary>The libraries a code builds with.</summary>
  public sealed class CodeLibraries : IEnumerable<ILanguageLibrary>
  {
    readonly List<ILanguageLibrary> m_libraries = new List<ILanguageLibrary>();

    public string Signature => m_libraries.ComputeSignature();

    /// <summary>The references the libraries bring to a build.</summary>
    public IEnumerable<CompileReference> Build(LibraryBuildOptions options) => m_libraries.SelectMany(l => l.GetReferences(options)).ToArray();

    public void Set(IEnumerable<ILanguageLibrary> libraries)
    {
      m_libraries.Clear();
      m_libraries.AddRange(libraries);
    }

    public void Add(ILanguageLibrary library) => m_libraries.Add(library);

    public IEnumerator<ILanguageLibrary> GetEnumerator() => m_libraries.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
