namespace RhinoCodeEditor.Editor.Panels.Browsers;

/// <summary>
/// A row of a browser tree: the location it stands for, its title and icon. The row's cell reads
/// them as its values, the icon first and the title second.
/// </summary>
internal class BrowserTreeItem : TreeGridItem
{
    private Image _image;
    private string _title;

    public BrowserTreeItem()
    {
        Values = new object[2];
    }

    public Uri Uri { get; set; }

    public string Title
    {
        get => _title;
        set
        {
            _title = value;
            Values[1] = value;
        }
    }

    public Image Image
    {
        get => _image;
        set
        {
            _image = value;
            Values[0] = value;
        }
    }

    /// <summary>
    /// Drops the children, so the row can be filled again.
    /// </summary>
    public virtual void Reset() => Children.Clear();

    public override string ToString() => Title ?? Uri?.ToString() ?? base.ToString();
}
