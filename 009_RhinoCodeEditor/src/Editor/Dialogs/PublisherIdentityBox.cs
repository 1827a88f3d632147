/*
 * The current publisher is held as one identity object, rebuilt from all seven fields on every
 * user edit. Assigning Publisher writes its values into the fields. Each user edit raises
 * PropertyChanged for Publisher and then Edited. Result reads IsValid from the current identity,
 * so it always follows the latest fields.
 */
using System.ComponentModel;
using Rhino.Runtime.Code.Editing;
using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor.Editor.Dialogs;

/// <summary>
/// The fields of a publisher (author). Setting <see cref="Publisher" /> shows it; each edit makes
/// a new identity from the fields and announces it, valid when it has an email and a name.
/// </summary>
internal sealed class PublisherIdentityBox : Panel, IValidatedContext, IStyledControl, INotifyPropertyChanged
{
    private readonly TextBox _email = new TextBox();
    private readonly TextBox _name = new TextBox();
    private readonly TextBox _company = new TextBox();
    private readonly TextBox _phone = new TextBox();
    private readonly TextBox _address = new TextBox();
    private readonly TextBox _country = new TextBox();
    private readonly TextBox _url = new TextBox();
    private readonly List<Label> _labels = new List<Label>();
    private PublisherIdentity _publisher = new PublisherIdentity();
    /// <summary>
    /// This is true only while the setter fills the fields. It stops their TextChanged events from
    /// rebuilding the identity out of partly updated boxes.
    /// </summary>
    private bool _showing;

    public event Action<IValidatedContext> Edited;
    public event PropertyChangedEventHandler PropertyChanged;

    public Result Result => _publisher.IsValid ? Result.Ok : Result.Fail("An author needs an email and a name".Localize());

    public StyleScope StyleScope => StyleScope.Theme;

    public PublisherIdentity Publisher
    {
        get => _publisher;
        set
        {
            // A null value becomes an empty identity, so Publisher is never null.
            _publisher = value ?? new PublisherIdentity();
            _showing = true;
            _email.Text = _publisher.Email;
            _name.Text = _publisher.Name;
            _company.Text = _publisher.Company;
            _phone.Text = _publisher.Phone;
            _address.Text = _publisher.Address;
            _country.Text = _publisher.Country;
            _url.Text = _publisher.Url?.ToString();
            _showing = false;
            // Only Edited is raised here, so listeners re-check validity; PropertyChanged is
            // raised only by user edits in OnFieldChanged.
            Edited?.Invoke(this);
        }
    }

    public PublisherIdentityBox()
    {
        var layout = new TableLayout { Spacing = new Size(Theme.LayoutSpacing, Theme.LayoutSpacing) };
        foreach (var (title, box) in new[]
        {
            ("Email", _email), ("Name", _name), ("Company", _company), ("Phone", _phone),
            ("Address", _address), ("Country", _country), ("Url", _url),
        })
        {
            var label = new Label { Text = title.Localize() };
            _labels.Add(label);
            layout.Rows.Add(new TableRow(label, new TableCell(box, true)));
            box.TextChanged += OnFieldChanged;
        }

        // A trailing null row takes the spare height, keeping the fields at the top.
        layout.Rows.Add(null);
        Content = layout;
    }

    public void UpdateStyle(RCE rce)
    {
        foreach (var label in _labels)
            label.TextColor = ThemeRegistry.ActiveTheme?.TextColor ?? label.TextColor;
    }

    private void OnFieldChanged(object sender, EventArgs e)
    {
        // Edits made by the Publisher setter are ignored here, since the setter already holds the
        // identity they come from.
        if (_showing)
            return;

        // Each edit builds a whole new identity from every field, replacing the one given through
        // Publisher. A url that is not absolute becomes null.
        _publisher = new PublisherIdentity(_email.Text, _name.Text, _company.Text, _phone.Text, _address.Text, _country.Text,
            Uri.TryCreate(_url.Text, UriKind.Absolute, out var url) ? url : null);
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Publisher)));
        Edited?.Invoke(this);
    }
}
