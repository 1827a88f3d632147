/*
 * A project's identity is shown in six text boxes. Every keystroke revalidates and raises Edited
 * with the new Result, but nothing reaches the project until UpdateProject runs. Validate and
 * UpdateProject both use TryParseVersion, so any version that passes validation is the one
 * written.
 */
using Rhino.Runtime.Code.Editing;
using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor.Editor.Dialogs;

/// <summary>
/// The identity fields of a project: name, version, description, copyright, license and url.
/// Edits stay in the box until <see cref="UpdateProject" /> copies them into the project; the
/// result says whether they can be (a name, and a version of one to four numbers).
/// </summary>
internal sealed class ProjectIdentityBox : Panel, IValidatedContext
{
    private readonly IProject _project;
    private readonly TextBox _name = new TextBox();
    private readonly TextBox _version = new TextBox();
    private readonly TextBox _description = new TextBox();
    private readonly TextBox _copyright = new TextBox();
    private readonly TextBox _license = new TextBox();
    private readonly TextBox _url = new TextBox();
    private readonly List<Label> _labels = new List<Label>();

    public event Action<IValidatedContext> Edited;

    public Result Result { get; private set; } = Result.Ok;

    public ProjectIdentityBox(RCE rce, IProject project)
    {
        _project = project;
        var identity = project.Identity;
        _name.Text = identity.Name;
        _version.Text = identity.Version.BuildVersion;
        _description.Text = identity.Description;
        _copyright.Text = identity.Copyright;
        _license.Text = identity.License;
        _url.Text = identity.Url?.ToString();

        var layout = new TableLayout { Style = "dialogs.tableContent", Spacing = new Size(Theme.LayoutSpacing, Theme.LayoutSpacing) };
        // Rows appear in this order, one label and one box each. Each label is kept so UpdateStyle
        // can recolour it, and each box's TextChanged re-runs Validate.
        foreach (var (title, box) in new[]
        {
            ("Name", _name), ("Version", _version), ("Description", _description),
            ("Copyright", _copyright), ("License", _license), ("Url", _url),
        })
        {
            var label = new Label { Text = title.Localize(), Style = "publishDialog.leftLabel" };
            _labels.Add(label);
            layout.Rows.Add(new TableRow(label, new TableCell(box, true)));
            box.TextChanged += (s, e) => Validate();
        }

        Content = layout;
        // Validating once here sets Result for the loaded values, which may already fail, for
        // example with an empty name.
        Validate();
    }

    /// <summary>
    /// Copies the fields into the project's identity; a version that does not read keeps the old.
    /// </summary>
    public void UpdateProject()
    {
        var identity = _project.Identity;
        identity.Name = _name.Text.Trim();
        if (TryParseVersion(_version.Text, out var version))
            identity.Version = version;
        identity.Description = _description.Text;
        identity.Copyright = _copyright.Text;
        identity.License = _license.Text;
        // An empty or non-absolute url clears the project's url instead of keeping the old one.
        identity.Url = Uri.TryCreate(_url.Text, UriKind.Absolute, out var url) ? url : null;
    }

    public void UpdateStyle(RCE rce)
    {
        foreach (var label in _labels)
            label.TextColor = ThemeRegistry.ActiveTheme?.TextColor ?? label.TextColor;
    }

    private void Validate()
    {
        // Checks run in order (name, then version, then url), and only the first failure is
        // reported. An empty url passes.
        if (string.IsNullOrWhiteSpace(_name.Text))
            Result = Result.Fail("Project name is required".Localize());
        else if (!TryParseVersion(_version.Text, out _))
            Result = Result.Fail("Project version must be numbers as major.minor.patch".Localize());
        else if (!string.IsNullOrWhiteSpace(_url.Text) && !Uri.TryCreate(_url.Text, UriKind.Absolute, out _))
            Result = Result.Fail("Project url is not valid".Localize());
        else
            Result = Result.Ok;

        // Edited is raised after every validation, whether or not Result changed.
        Edited?.Invoke(this);
    }

    /// <summary>
    /// "major[.minor[.patch[.build]]]", each a whole number.
    /// </summary>
    private static bool TryParseVersion(string text, out ProjectVersion version)
    {
        version = null;
        // Missing trailing parts stay zero, so "2.1" gives 2, 1, 0, 0. "1.2.3.4.5" has five parts
        // and fails. An empty text splits into one empty part, which fails to parse, and so does a
        // negative part such as "-1".
        var parts = (text ?? string.Empty).Trim().Split('.');
        var numbers = new uint[4];
        if (parts.Length > 4)
            return false;
        for (int i = 0; i < parts.Length; i++)
        {
            if (!uint.TryParse(parts[i], out numbers[i]))
                return false;
        }

        // The fourth part is passed as the last argument, after a null one.
        version = new ProjectVersion(numbers[0], numbers[1], numbers[2], null, numbers[3]);
        return true;
    }
}
