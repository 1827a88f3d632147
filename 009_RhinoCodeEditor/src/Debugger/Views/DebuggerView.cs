/*
 * Gives each debugger view one grid whose columns come from the header names, with cell i bound to
 * value i of a row. A subclass passes its headers and then replaces all rows at once through
 * ShowRows. The debug event methods that take a code drop it and forward to the overrides that
 * take only the controls, and View forwards to OnDebugUpdated unless overridden. A grid selection
 * change calls the subclass hook first, then raises SelectionChanged.
 */
using Rhino.Runtime.Code.Execution.Debugging;
using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor.Debugger.Views;

/// <summary>
/// A debugger view: a grid of rows (one value a row) filled from the debug controls of a code on
/// each debug event. The console trays call it with the code, the debugger window without.
/// </summary>
abstract class DebuggerView : Panel, IDebuggerView
{
    protected readonly TreeGridView m_grid = new TreeGridView { ShowHeader = true, Border = BorderType.None };

    public event EventHandler<EventArgs> SelectionChanged;

    protected DebuggerView(params string[] headers)
    {
        for (int i = 0; i < headers.Length; i++)
            m_grid.Columns.Add(new GridColumn { HeaderText = headers[i], DataCell = new TextBoxCell(i), Expand = i == headers.Length - 1 });
        m_grid.SelectionChanged += OnGridSelectionChanged;
        Content = m_grid;
    }

    /// <summary>
    /// Zero when the store is not a row collection.
    /// </summary>
    public int Count => (m_grid.DataStore as TreeGridItemCollection)?.Count ?? 0;

    protected TreeGridItem SelectedRow => m_grid.SelectedItem as TreeGridItem;

    protected void ShowRows(IEnumerable<TreeGridItem> rows) => m_grid.DataStore = new TreeGridItemCollection(rows);

    protected IEnumerable<TreeGridItem> Rows => (m_grid.DataStore as TreeGridItemCollection)?.OfType<TreeGridItem>() ?? Enumerable.Empty<TreeGridItem>();

    public virtual void OnDebugStarted(IDebugControls controls) { }

    public virtual void OnDebugUpdated(IDebugControls controls) { }

    public virtual void OnDebugStopped(IDebugControls controls) { }

    public virtual void View(Code code, IDebugControls controls) => OnDebugUpdated(controls);

    public void OnDebugStarted(Code code, IDebugControls controls) => OnDebugStarted(controls);

    public void OnDebugUpdated(Code code, IDebugControls controls) => OnDebugUpdated(controls);

    public void OnDebugStopped(Code code, IDebugControls controls) => OnDebugStopped(controls);

    public void Clear() => ShowRows(Enumerable.Empty<TreeGridItem>());

    public virtual void UpdateTheme()
    {
        Theme theme = ThemeRegistry.ActiveTheme;
        // With no active theme, the background stays as it is.
        if (theme is not null)
            m_grid.BackgroundColor = theme.FieldColor;
    }

    protected virtual void OnSelectionChanged() { }

    private void OnGridSelectionChanged(object sender, EventArgs e)
    {
        OnSelectionChanged();
        SelectionChanged?.Invoke(this, e);
    }
}
