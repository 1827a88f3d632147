using Rhino.Runtime.Code.Editing;
using Rhino.Runtime.Code.Text;

namespace RhinoCodeEditor.Editor;

/// <summary>
/// The search term of the explorer trays. An empty term passes every item, so None and Any are
/// equal.
/// </summary>
sealed class ExplorerTrayCriteria : IEquatable<ExplorerTrayCriteria>
{
  public static ExplorerTrayCriteria None { get; } = new(string.Empty);
  public static ExplorerTrayCriteria Any { get; } = new(string.Empty);

  public string SearchTerm { get; }

  public ExplorerTrayCriteria(string searchTerm) => SearchTerm = searchTerm?.Trim() ?? string.Empty;

  public bool Passes(string name) =>
    SearchTerm.Length == 0 || (name ?? string.Empty).IndexOf(SearchTerm, StringComparison.OrdinalIgnoreCase) >= 0;

  public bool TryWithSearch(string searchTerm, out ExplorerTrayCriteria criteria)
  {
    criteria = new(searchTerm);
    return true;
  }

  public bool TryWithNoSearch(out ExplorerTrayCriteria criteria)
  {
    criteria = None;
    return true;
  }

  public bool Equals(ExplorerTrayCriteria? other) =>
    other is not null && string.Equals(SearchTerm, other.SearchTerm, StringComparison.OrdinalIgnoreCase);

  public override bool Equals(object? obj) => Equals(obj as ExplorerTrayCriteria);

  public override int GetHashCode() => StringComparer.OrdinalIgnoreCase.GetHashCode(SearchTerm);

  public static bool operator ==(ExplorerTrayCriteria? a, ExplorerTrayCriteria? b) => a is null ? b is null : a.Equals(b);

  public static bool operator !=(ExplorerTrayCriteria? a, ExplorerTrayCriteria? b) => !(a == b);
}

/// <summary>
/// The search term of the help tray with its options (the help tray's match toggles); it filters
/// the help library's names.
/// </summary>
sealed class HelpTrayCriteria : IEquatable<HelpTrayCriteria>
{
  public static HelpTrayCriteria None { get; } = new(string.Empty);

  public string SearchTerm { get; }

  /// <summary>
  /// Names match the term's case.
  /// </summary>
  public bool MatchCase { get; init; }

  /// <summary>
  /// The search lists a type's methods and properties (the library's entries, one kind in the
  /// runtime's library): while either is on, entries are listed.
  /// </summary>
  public bool MatchMethod { get; init; } = true;

  public bool MatchProperty { get; init; } = true;

  public HelpTrayCriteria(string searchTerm) => SearchTerm = searchTerm?.Trim() ?? string.Empty;

  public bool TryWithSearch(string searchTerm, out HelpTrayCriteria criteria)
  {
    criteria = new(searchTerm) { MatchCase = MatchCase, MatchMethod = MatchMethod, MatchProperty = MatchProperty };
    return true;
  }

  public bool TryWithNoSearch(out HelpTrayCriteria criteria) => TryWithSearch(string.Empty, out criteria);

  public EditorLibraryFilter ToEditorLibraryFilter() =>
    SearchTerm.Length == 0 ?
      EditorLibraryFilter.Any :
      new EditorLibraryFilter(new EditorLibraryCriteria(SearchTerm, MatchCase),
        MatchMethod || MatchProperty ? EditorLibraryKind.Any : EditorLibraryKind.Root | EditorLibraryKind.Type);

  public bool Equals(HelpTrayCriteria? other) =>
    other is not null && MatchCase == other.MatchCase && MatchMethod == other.MatchMethod && MatchProperty == other.MatchProperty
    && string.Equals(SearchTerm, other.SearchTerm, MatchCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);

  public override bool Equals(object? obj) => Equals(obj as HelpTrayCriteria);

  public override int GetHashCode() => StringComparer.OrdinalIgnoreCase.GetHashCode(SearchTerm);
}

/// <summary>
/// Search and replace terms of the search tray with their options. A change that would give an
/// invalid regular expression is refused.
/// </summary>
sealed class SearchTrayCriteria : TextSearchCriteria, IEquatable<SearchTrayCriteria>
{
  public static SearchTrayCriteria None { get; } = new(string.Empty, string.Empty);

  public string ReplaceTerm { get; }

  public bool IsActiveScriptOnly { get; }

  public SearchTrayCriteria(
    string searchTerm,
    string replaceTerm,
    bool isCaseSensitive = false,
    bool isRegex = false,
    bool isWholeWord = false,
    bool isActiveScriptOnly = true)
    : base(searchTerm, isCaseSensitive, isRegex, isWholeWord)
  {
    ReplaceTerm = replaceTerm ?? string.Empty;
    IsActiveScriptOnly = isActiveScriptOnly;
  }

  public bool TryWithSearch(string searchTerm, string replaceTerm, out SearchTrayCriteria criteria) =>
    TryWith(new(searchTerm, replaceTerm, IsCaseSensitive, IsRegex, IsWholeWord, IsActiveScriptOnly), out criteria);

  public bool TryWithNoSearchReplace(out SearchTrayCriteria criteria)
  {
    criteria = new(string.Empty, string.Empty, IsCaseSensitive, IsRegex, IsWholeWord, IsActiveScriptOnly);
    return SearchTerm.Length > 0 || ReplaceTerm.Length > 0;
  }

  public bool TryWithCaseSensitive(bool isCaseSensitive, out SearchTrayCriteria criteria) =>
    TryWith(new(SearchTerm, ReplaceTerm, isCaseSensitive, IsRegex, IsWholeWord, IsActiveScriptOnly), out criteria);

  public bool TryWithRegex(bool isRegex, out SearchTrayCriteria criteria) =>
    TryWith(new(SearchTerm, ReplaceTerm, IsCaseSensitive, isRegex, IsWholeWord, IsActiveScriptOnly), out criteria);

  public bool TryWithWholeWord(bool isWholeWord, out SearchTrayCriteria criteria) =>
    TryWith(new(SearchTerm, ReplaceTerm, IsCaseSensitive, IsRegex, isWholeWord, IsActiveScriptOnly), out criteria);

  public bool TryWithActiveScriptOnly(bool isActiveScriptOnly, out SearchTrayCriteria criteria) =>
    TryWith(new(SearchTerm, ReplaceTerm, IsCaseSensitive, IsRegex, IsWholeWord, isActiveScriptOnly), out criteria);

  public TextSearchReplaceCriteria ToSearchReplaceCriteria() =>
    new(SearchTerm, ReplaceTerm, IsCaseSensitive, IsRegex, IsWholeWord);

  /// <summary>
  /// An empty search term is always valid; otherwise the term must make a valid expression.
  /// </summary>
  private static bool TryWith(SearchTrayCriteria candidate, out SearchTrayCriteria criteria)
  {
    criteria = candidate;
    return candidate.SearchTerm.Length == 0 || candidate.TryGetRegex(out _);
  }

  /// <summary>
  /// The same search, whatever the replace term.
  /// </summary>
  public bool IsSameSearchAs(SearchTrayCriteria? other) =>
    other is not null &&
    SearchTerm == other.SearchTerm &&
    IsCaseSensitive == other.IsCaseSensitive &&
    IsRegex == other.IsRegex &&
    IsWholeWord == other.IsWholeWord &&
    IsActiveScriptOnly == other.IsActiveScriptOnly;

  public bool Equals(SearchTrayCriteria? other) =>
    other is not null &&
    SearchTerm == other.SearchTerm &&
    ReplaceTerm == other.ReplaceTerm &&
    IsCaseSensitive == other.IsCaseSensitive &&
    IsRegex == other.IsRegex &&
    IsWholeWord == other.IsWholeWord &&
    IsActiveScriptOnly == other.IsActiveScriptOnly;

  public override bool Equals(object? obj) => Equals(obj as SearchTrayCriteria);

  public override int GetHashCode() => (SearchTerm, ReplaceTerm, IsCaseSensitive, IsRegex, IsWholeWord, IsActiveScriptOnly).GetHashCode();
}
