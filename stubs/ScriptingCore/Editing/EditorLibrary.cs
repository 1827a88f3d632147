// Stands in for the scripting runtime's editor libraries: help trees of paths and entries a language offers the editor, expanded on demand under a filter.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Runtime.Code.Editing
{
  [Flags]
  public enum EditorLibraryKind
  {
    None = 0,
    Root = 1,
    Type = 2,
    Entry = 4,
    Any = Root | Type | Entry,
  }

  [Flags]
  public enum EditorLibraryAttribute
  {
    None = 0,
    Static = 1,
  }

  /// <summary>The text an entry's name must contain (ignoring case unless matching it); empty passes every name.</summary>
  public sealed class EditorLibraryCriteria : IEquatable<EditorLibraryCriteria>
  {
    public static EditorLibraryCriteria Any { get; } = new EditorLibraryCriteria(string.Empty);

    public string Text { get; }
    public bool MatchCase { get; }

    public EditorLibraryCriteria(string text, bool matchCase = false) { Text = text ?? string.Empty; MatchCase = matchCase; }

    StringComparison Comparison => MatchCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;

    public bool Passes(string name) => Text.Length == 0 || (name ?? string.Empty).IndexOf(Text, Comparison) >= 0;

    public bool Equals(EditorLibraryCriteria other) => other is not null && MatchCase == other.MatchCase && string.Equals(Text, other.Text, Comparison);

    public override bool Equals(object obj) => Equals(obj as EditorLibraryCriteria);

    public override int GetHashCode() => StringComparer.OrdinalIgnoreCase.GetHashCode(Text);
  }

  /// <summary>What an expand lists: names passing the criteria, of the kinds given. Filters of equal criteria and kinds are equal.</summary>
  public sealed class EditorLibraryFilter : IEquatable<EditorLibraryFilter>, ILibraryFilter
  {
    /// <summary>As a library filter: paths and codes whose name passes the criteria.</summary>
    public bool Passes(ILibraryPath path) => Criteria.Passes(path is EditorLibraryPath p ? p.Name : Storage.UriEndpoints.GetEndpointTitle(path.Uri));

    public bool Passes(ICode code) => Criteria.Passes(code.Title);

    public static EditorLibraryFilter Any { get; } = new EditorLibraryFilter(EditorLibraryCriteria.Any, EditorLibraryKind.Any);

    public EditorLibraryCriteria Criteria { get; }
    public EditorLibraryKind Kind { get; }

    public EditorLibraryFilter(EditorLibraryCriteria criteria, EditorLibraryKind kind)
    {
      Criteria = criteria ?? EditorLibraryCriteria.Any;
      Kind = kind;
    }

    public bool Equals(EditorLibraryFilter other) => other is not null && Kind == other.Kind && Criteria.Equals(other.Criteria);

    public override bool Equals(object obj) => Equals(obj as EditorLibraryFilter);

    public override int GetHashCode() => Criteria.GetHashCode() * 397 ^ (int)Kind;

    public static bool operator ==(EditorLibraryFilter a, EditorLibraryFilter b) => a is null ? b is null : a.Equals(b);

    public static bool operator !=(EditorLibraryFilter a, EditorLibraryFilter b) => !(a == b);
  }

  /// <summary>The help text of a path or entry.</summary>
  public sealed class EditorLibraryCard
  {
    public string Title { get; }
    public string Description { get; }
    public string Reference { get; }

    /// <summary>The help page of the card: its reference when that is an absolute link, else null.</summary>
    public Display.UriSet HelpURL => Uri.TryCreate(Reference, UriKind.Absolute, out var uri) ? new Display.UriSet(uri) : null;

    public EditorLibraryCard(string title, string description, string reference)
    {
      Title = title;
      Description = description;
      Reference = reference;
    }
  }

  /// <summary>A help entry; as a code it has its name for a title and no text.</summary>
  public class EditorLibraryEntry : ICode
  {
    public Guid Id { get; } = Guid.NewGuid();
    public string Title => Name;
    public Text.TextContainer Text => new Text.TextContainer(string.Empty);
    public Languages.LanguageSpec LanguageSpec => Languages.LanguageSpec.Any;
    public Guid EnvironId => Guid.Empty;
    public IEnumerable<Execution.Param> Inputs => Enumerable.Empty<Execution.Param>();
    public IEnumerable<Execution.Param> Outputs => Enumerable.Empty<Execution.Param>();

    public EditorLibraryKind Kind { get; }
    public Uri Uri { get; }
    public string Name { get; }
    public EditorLibraryCard Card { get; }
    public EditorLibraryAttribute Attributes { get; }

    public EditorLibraryEntry(EditorLibraryKind kind, Uri uri, string name, EditorLibraryCard card, EditorLibraryAttribute attr)
    {
      Kind = kind;
      Uri = uri;
      Name = name;
      Card = card;
      Attributes = attr;
    }

    /// <summary>The entry standing for the library itself, under the name given or the library's.</summary>
    public EditorLibraryEntry(EditorLibrary library, string name)
      : this(EditorLibraryKind.Root, library.Base, name ?? library.Name, null, EditorLibraryAttribute.None) { }

    public override string ToString() => Name;
  }

  /// <summary>A folder of a help tree: its sub-paths and entries, filled by the library's expand.</summary>
  public sealed class EditorLibraryPath : EditorLibrary.IEditorLibraryPath, ILibraryPath
  {
    public Languages.LanguageSpec LanguageSpec => Languages.LanguageSpec.Any;
    public string Title => Name;

    readonly List<EditorLibraryPath> m_paths = new List<EditorLibraryPath>();
    readonly List<EditorLibraryEntry> m_entries = new List<EditorLibraryEntry>();

    public EditorLibraryKind Kind { get; }
    public Uri Uri { get; }
    public string Name { get; }
    public EditorLibraryCard Card { get; }
    public EditorLibraryAttribute Attributes { get; }
    public bool IsRoot { get; internal set; }
    public IEnumerable<EditorLibraryPath> Paths => m_paths;
    public IEnumerable<EditorLibraryEntry> Entries => m_entries;

    public EditorLibraryPath(EditorLibraryKind kind, Uri uri, string name, EditorLibraryCard card, EditorLibraryAttribute attr)
    {
      Kind = kind;
      Uri = uri;
      Name = name;
      Card = card;
      Attributes = attr;
    }

    void EditorLibrary.IEditorLibraryPath.Reset()
    {
      m_paths.Clear();
      m_entries.Clear();
    }

    void EditorLibrary.IEditorLibraryPath.Add(EditorLibraryPath path) => m_paths.Add(path);

    void EditorLibrary.IEditorLibraryPath.Add(EditorLibraryEntry entry) => m_entries.Add(entry);

    void EditorLibrary.IEditorLibraryPath.Remove(EditorLibraryPath path) => m_paths.Remove(path);

    public override string ToString() => Name;
  }

  /// <summary>A help tree under one root path.</summary>
  public abstract class EditorLibrary
  {
    /// <summary>The changes a library makes to its paths.</summary>
    public interface IEditorLibraryPath
    {
      void Reset();
      void Add(EditorLibraryPath path);
      void Add(EditorLibraryEntry entry);
      void Remove(EditorLibraryPath path);
    }

    protected readonly EditorLibraryPath m_root;

    public Uri Base { get; }
    public string Name { get; protected set; }
    public Version Version { get; protected set; }
    public IEnumerable<EditorLibraryPath> Paths => new[] { m_root };

    public event EventHandler LibraryChanged;

    protected EditorLibrary(Uri baseUri)
    {
      Base = baseUri;
      // Paths below the root are uris relative to the base; the root's is empty.
      m_root = new EditorLibraryPath(EditorLibraryKind.None, new Uri(string.Empty, UriKind.Relative), string.Empty, null, EditorLibraryAttribute.None) { IsRoot = true };
    }

    public abstract void Expand(EditorLibraryPath path);
    public abstract void Expand(EditorLibraryPath path, EditorLibraryFilter filter);
    public abstract void Reduce(EditorLibraryPath path);

    /// <summary>Kept for older scripts; such libraries are shown only when asked for.</summary>
    public virtual bool IsLegacy => false;

    /// <summary>A path holds what an expand found until it is reduced.</summary>
    public virtual bool IsExpanded(EditorLibraryPath path) => path.Paths.Any() || path.Entries.Any();

    protected void OnLibraryChanged() => LibraryChanged?.Invoke(this, EventArgs.Empty);

    public override string ToString() => Name;
  }
}
