namespace RhinoCodeEditor.Editor.Panels.Browsers;

/// <summary>
/// A browser tray that shows its items in a tree; a change of the selected row is raised as the
/// tray's selection change.
/// </summary>
internal abstract class BaseBrowserTreeTray : BaseBrowserTray
{
    protected readonly TreeGridView m_treeControl = new TreeGridView
    {
        ShowHeader = false,
        Border = BorderType.None,
        AllowMultipleSelection = false,
    };

    protected BaseBrowserTreeTray(string header) : base(header)
    {
        m_container.Content = m_treeControl;
        m_treeControl.SelectedItemChanged += OnTreeSelectionChanged;
    }

    /// <summary>
    /// True while the tree shows at least one row.
    /// </summary>
    public override bool HasContent => m_treeControl.DataStore?.Count > 0;

    public ITreeGridItem SelectedTreeItem => m_treeControl.SelectedItem;

    protected void ClearTree() => m_treeControl.DataStore = new TreeGridItemCollection();

    private void OnTreeSelectionChanged(object sender, EventArgs e) => OnSelectionChanged();

    protected override void Dispose(bool disposing)
    {
        if (disposing)
            m_treeControl.SelectedItemChanged -= OnTreeSelectionChanged;

        base.Dispose(disposing);
    }
}
