using RhinoCodeEditor.Controls;

namespace RhinoCodeEditor.Editor.Panels.Browsers;

/// <summary>
/// A tray of the browser panel: a headered panel whose header shows its title, with a tooltip for
/// the item under the pointer, restyled with the editor's theme.
/// </summary>
internal abstract class BaseBrowserTray : HeaderedPanel, IStyledControl
{
    protected BaseBrowserTray(string header) : base(header) { }

    public abstract BrowsersTray TrayType { get; }

    public abstract bool HasContent { get; }

    public string Title
    {
        get => HeaderText;
        set => HeaderText = value;
    }

    /// <summary>
    /// Raised when the selected item of the tray changes.
    /// </summary>
    public event EventHandler SelectionChanged;

    public virtual StyleScope StyleScope => StyleScope.Theme;

    public virtual void UpdateStyle(RCE rce) => UpdateTheme();

    public abstract void ClearContents();

    protected void OnSelectionChanged() => SelectionChanged?.Invoke(this, EventArgs.Empty);

    /// <summary>
    /// The tooltip shows the location of the item under the pointer.
    /// </summary>
    protected void SetTooltip(Uri uri) => ToolTip = uri?.IsAbsoluteUri == true && uri.IsFile ? uri.LocalPath : uri?.ToString();

    protected void ClearTooltip() => ToolTip = null;
}
