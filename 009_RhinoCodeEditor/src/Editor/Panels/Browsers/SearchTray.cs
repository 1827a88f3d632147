using RhinoCodeEditor.Controls;
using RhinoCodeEditor.Editor.Controls;
using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor.Editor.Panels.Browsers;

/// <summary>
/// Searches the open codes (or the active one only) for the state's search criteria and lists the
/// matches under their code; the terms typed in its boxes become the state's criteria.
/// </summary>
internal sealed class SearchTray : BaseBrowserTreeTray, IStatedControl
{
    /// <summary>
    /// A code with matches.
    /// </summary>
    public sealed class SearchCodeItem : BrowserTreeItem
    {
        public SearchCodeItem(ICode code, IEnumerable<TextSearchMatch> matches)
        {
            Code = code;
            Uri = code.Uri;
            Title = code.Title;
            Expanded = true;
            if (ThemeRegistry.ActiveTheme?.TryGetIcon(code.LanguageSpec, out var icon, IconStyle.Default, IconSize.Compact) == true)
                Image = icon;

            foreach (var match in matches)
                Children.Add(new SearchMatchItem(code, match));
        }

        public ICode Code { get; }
    }

    /// <summary>
    /// One match: where it is and the line it was found on.
    /// </summary>
    public sealed class SearchMatchItem : BrowserTreeItem
    {
        public SearchMatchItem(ICode code, TextSearchMatch match)
        {
            Match = match;
            Uri = code.Uri;
            Reference = new CodeReference(code.Uri, match.Position);
            Title = $"{match.Position.LineNumber}: {GetLine(code, match.Position.LineNumber).Trim()}";
        }

        public TextSearchMatch Match { get; }

        public CodeReference Reference { get; }

        private static string GetLine(ICode code, int lineNumber)
        {
            var lines = code.Text.ToString().Split('\n');
            return lineNumber >= 1 && lineNumber <= lines.Length ? lines[lineNumber - 1].TrimEnd('\r') : string.Empty;
        }
    }

    private readonly SearchBox _searchBox = new SearchBox(500);
    private readonly SearchBox _replaceBox = new SearchBox(500);
    private readonly TreeGridItemCollection _items = new TreeGridItemCollection();
    private SearchTrayCriteria _criteria = SearchTrayCriteria.None;

    public SearchTray(RCE rce) : base(LOC.STR("Search"))
    {
        _replaceBox.PlaceholderText = LOC.STR("Replace");

        m_treeControl.Columns.Add(new GridColumn
        {
            DataCell = new ImageTextCell(0, 1),
            AutoSize = true,
            Expand = true,
            Editable = false,
        });
        m_treeControl.DataStore = _items;

        m_container.Content = new TableLayout
        {
            Padding = new Padding(Theme.LayoutSpacing),
            Spacing = new Size(0, Theme.LayoutSpacing),
            Rows =
            {
                _searchBox,
                _replaceBox,
                new TableRow(m_treeControl) { ScaleHeight = true },
            },
        };

        _searchBox.TextChanged += OnTermsChanged;
        _replaceBox.TextChanged += OnTermsChanged;
    }

    public override BrowsersTray TrayType => BrowsersTray.Search;

    public override bool HasContent => _items.Count > 0;

    /// <summary>
    /// The selected match; null when a code row or nothing is selected.
    /// </summary>
    public SearchMatchItem SelectedItem => m_treeControl.SelectedItem as SearchMatchItem;

    /// <summary>
    /// Every match listed, code by code.
    /// </summary>
    public IEnumerable<SearchMatchItem> Matches => _items.OfType<SearchCodeItem>().SelectMany(c => c.Children.OfType<SearchMatchItem>());

    public event SearchTrayTermChangedHandler SearchCriteriaChanged;

    public void FocusSearchBox() => _searchBox.Focus();

    public void ShowError() => _searchBox.ShowError(true);

    public override void ClearContents()
    {
        _items.Clear();
        m_treeControl.ReloadData();
    }

    public StateScope StateScope =>
        StateScope.SearchCriteriaChanged |
        StateScope.ActiveCodeChange |
        StateScope.OpenCodesChanged |
        StateScope.CodeTextChange;

    public void UpdateState(RCE rce)
    {
        var state = rce.ActiveState;

        if (state.CurrentChange.SearchCriteriaChanged)
        {
            _criteria = state.ActiveSearchCriteria;
            SetInputBoxContents(_criteria);
        }

        Search(_criteria.IsActiveScriptOnly
            ? (state.ActiveCode is { } active ? new[] { active.Code } : Array.Empty<ICode>())
            : state.Codes.Select(c => (ICode)c.Code));
    }

    /// <summary>
    /// Lists the matches of the current criteria in the codes; an empty search lists none.
    /// </summary>
    public void Search(IEnumerable<ICode> codes)
    {
        _items.Clear();

        if (_criteria.SearchTerm.Length > 0)
        {
            foreach (var code in codes)
            {
                var matches = code.Text.Search(_criteria).ToArray();
                if (matches.Length > 0)
                    _items.Add(new SearchCodeItem(code, matches));
            }
        }

        m_treeControl.ReloadData();
        OnSelectionChanged();
    }

    private void SetInputBoxContents(SearchTrayCriteria criteria)
    {
        // Detached while the state's criteria are echoed into the boxes, so they are not raised
        // back as a change.
        _searchBox.TextChanged -= OnTermsChanged;
        _replaceBox.TextChanged -= OnTermsChanged;

        _searchBox.ShowError(false);
        _searchBox.Text = criteria.SearchTerm;
        _replaceBox.Text = criteria.ReplaceTerm;

        _searchBox.TextChanged += OnTermsChanged;
        _replaceBox.TextChanged += OnTermsChanged;
    }

    /// <summary>
    /// Terms that make no valid search are marked and not raised.
    /// </summary>
    private void OnTermsChanged(object sender, EventArgs e)
    {
        var valid = _criteria.TryWithSearch(_searchBox.Text, _replaceBox.Text, out var criteria);
        _searchBox.ShowError(!valid);
        if (valid)
            SearchCriteriaChanged?.Invoke(criteria);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            _searchBox.TextChanged -= OnTermsChanged;
            _replaceBox.TextChanged -= OnTermsChanged;
        }

        base.Dispose(disposing);
    }
}
