using System.ComponentModel;
using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor.Editor.Dialogs;

/// <summary>
/// The editor's list of publishers (authors). Setting the selected publisher replaces the selected
/// entry, so an identity edited beside the list changes it in place; <see cref="Save" /> makes the
/// list the editor's registry of publishers. New adds an empty entry, Remove drops the selected.
/// </summary>
internal sealed class PublisherListBox : Panel, IStyledControl, INotifyPropertyChanged
{
    private readonly ListBox _list = new ListBox { Width = 200, Height = 250 };
    private readonly Button _new = new Button { Text = "New".Localize(), Style = "dialogs.button" };
    private readonly Button _remove = new Button { Text = "Remove".Localize(), Style = "dialogs.button" };

    public event PropertyChangedEventHandler PropertyChanged;

    public PublisherIdentity SelectedPublisher
    {
        get => GetIdentity();
        set
        {
            if (_list.SelectedValue is not ListItem item || value is null || Equals(item.Tag, value) && ReferenceEquals(item.Tag, value))
                return;

            item.Tag = value;
            item.Text = Describe(value);
            _list.Invalidate();
        }
    }

    public StyleScope StyleScope => StyleScope.Theme;

    public PublisherListBox()
    {
        foreach (var publisher in RCE.Publishers)
            Add(publisher);

        _list.SelectedIndexChanged += (s, e) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedPublisher)));
        _new.Click += (s, e) =>
        {
            Add(new PublisherIdentity());
            _list.SelectedIndex = _list.Items.Count - 1;
        };
        _remove.Click += (s, e) =>
        {
            if (_list.SelectedIndex >= 0)
                _list.Items.RemoveAt(_list.SelectedIndex);
        };

        if (_list.Items.Count > 0)
            _list.SelectedIndex = 0;

        Content = new TableLayout(new TableRow(_list) { ScaleHeight = true }, new StackLayout { Orientation = Orientation.Horizontal, Items = { _new, _remove } });
    }

    public PublisherIdentity GetIdentity() => (_list.SelectedValue as ListItem)?.Tag as PublisherIdentity;

    /// <summary>
    /// Selects the entry of the publisher, adding it when the list has none.
    /// </summary>
    public void SetFromIdentity(PublisherIdentity publisher)
    {
        if (publisher is null)
            return;

        int index = _list.Items.ToList().FindIndex(i => Equals((i as ListItem)?.Tag, publisher));
        if (index < 0)
        {
            Add(publisher);
            index = _list.Items.Count - 1;
        }

        _list.SelectedIndex = index;
    }

    /// <summary>
    /// The valid entries become the editor's publishers.
    /// </summary>
    public void Save()
    {
        RCE.Publishers.Clear();
        foreach (var item in _list.Items.OfType<ListItem>())
            RCE.Publishers.Register(item.Tag as PublisherIdentity);
    }

    public void UpdateStyle(RCE rce)
    {
        _list.BackgroundColor = ThemeRegistry.ActiveTheme?.FieldColor ?? _list.BackgroundColor;
    }

    private void Add(PublisherIdentity publisher) => _list.Items.Add(new ListItem { Text = Describe(publisher), Tag = publisher });

    private static string Describe(PublisherIdentity publisher) => publisher.IsValid ? publisher.ToString() : "(new author)".Localize();
}
