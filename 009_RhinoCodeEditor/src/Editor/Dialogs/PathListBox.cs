/*
 * Each folder is stored as a list item whose Key holds the absolute uri and whose Text shows it as
 * a local path. SetSearchPaths fills the list, the Add and Remove buttons edit it, and
 * GetSearchPaths rebuilds the uris from the keys in list order. UpdateStyle only recolours the
 * title to the active theme's text colour.
 */
using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor.Editor.Dialogs;

/// <summary>
/// A titled list of folder paths: Add picks a folder, Remove drops the selected one. The order
/// of the list is the order of the paths.
/// </summary>
internal class PathListBox : Panel
{
    private readonly Label _title = new();
    private readonly ListBox _paths = new() { Height = 100 };
    private readonly Button _add = new() { Text = "Add".Localize(), Style = "dialogs.button" };
    private readonly Button _remove = new() { Text = "Remove".Localize(), Style = "dialogs.button" };

    public PathListBox(string title)
    {
        _title.Text = title;
        _add.Click += OnAdd;
        _remove.Click += (s, e) =>
        {
            // Remove does nothing when no row is selected.
            if (_paths.SelectedIndex >= 0)
                _paths.Items.RemoveAt(_paths.SelectedIndex);
        };

        Content = new TableLayout
        {
            Spacing = new Size(Theme.LayoutSpacing, Theme.LayoutSpacing),
            Rows =
            {
                _title,
                new TableRow(new TableCell(_paths, true), new StackLayout { Items = { _add, _remove } }),
            }
        };
    }

    public void SetSearchPaths(IEnumerable<Uri> paths)
    {
        // Clearing first makes this replace the list instead of appending to it.
        _paths.Items.Clear();
        foreach (var path in paths)
            AddPath(path);
    }

    /// <summary>
    /// Uris are rebuilt from each item's Key, the absolute uri stored by AddPath, not from the
    /// displayed path text.
    /// </summary>
    public IEnumerable<Uri> GetSearchPaths() => _paths.Items.Select(i => new Uri(i.Key)).ToList();

    public void UpdateStyle(RCE rce)
    {
        _title.TextColor = ThemeRegistry.ActiveTheme?.TextColor ?? _title.TextColor;
    }

    private void AddPath(Uri path) => _paths.Items.Add(new ListItem { Text = path.ToPath(), Key = path.AbsoluteUri });

    private void OnAdd(object sender, EventArgs e)
    {
        using var dialog = new SelectFolderDialog();
        // A cancelled dialog or an empty directory adds nothing. Choosing a folder that is already
        // listed adds it a second time.
        if (dialog.ShowDialog(this) == DialogResult.Ok && !string.IsNullOrEmpty(dialog.Directory))
            AddPath(new Uri(dialog.Directory.ToDirectoryPath()));
    }
}
