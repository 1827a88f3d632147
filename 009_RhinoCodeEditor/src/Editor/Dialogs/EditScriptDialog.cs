using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Registry;
using Rhino.Runtime.Code.Storage;

namespace RhinoCodeEditor.Editor.Dialogs;

/// <summary>
/// Asks for the file name of a script of one language: a new script in a library folder
/// (optionally from a template), or a new name for an existing script. The name must end in an
/// extension the language owns; with AllowRelativePath it may name sub-folders too.
/// </summary>
sealed class EditScriptDialog : BaseRCEDialog
{
    /// <summary>
    /// The script the dialog settles on: its place, title, language and, from a template, text.
    /// </summary>
    public sealed class ScriptData : ICode
    {
        public Guid Id { get; } = Guid.NewGuid();
        public Uri Uri { get; set; }
        public string Title { get; set; }
        public TextContainer Text { get; set; }
        public LanguageSpec LanguageSpec { get; set; }
        public Guid EnvironId { get; set; }
        public IEnumerable<Param> Inputs => Enumerable.Empty<Param>();
        public IEnumerable<Param> Outputs => Enumerable.Empty<Param>();

        public bool HasText() => !string.IsNullOrEmpty(Text);

        /// <summary>
        /// A code of the script's language, read from its storage once the script is stored.
        /// </summary>
        public Code CreateCode()
        {
            var language = RhinoCode.Languages.QueryLatest(LanguageSpec) ?? throw new LanguageMissingException(LanguageSpec);
            var code = language.CreateCode();
            if (Uri is not null && RhinoCode.StorageSites.CreateStorage(Uri) is { } storage)
            {
                code.Load(storage);
                return code;
            }

            code.Uri = Uri;
            code.Title = Title;
            if (HasText())
                code.Text.Set(Text);
            return code;
        }
    }

    private readonly LanguageIdentity _identity;
    private readonly Uri _folder;
    private readonly TextBox _nameBox = new TextBox();
    private readonly DropDown _templates = new DropDown();
    private readonly Label _error = new Label();
    private readonly Button _okButton = new Button { Style = "dialogs.button" };

    public ScriptData Script { get; private set; }

    public bool AllowRelativePath { get; set; }

    /// <summary>
    /// A new script in the library path (a folder, or the folder of a script).
    /// </summary>
    public EditScriptDialog(RCE rce, LanguageIdentity identity, IStorageSiteMutableLibrary library, ILibraryPath path, IEnumerable<TemplateScript> templates = null)
        : this(rce, identity, FolderOf(path.Uri), string.Empty, templates)
    {
    }

    /// <summary>
    /// A new name for a script; it stays in its folder.
    /// </summary>
    public EditScriptDialog(RCE rce, LanguageIdentity identity, ILibrary library, ICode code)
        : this(rce, identity, code)
    {
    }

    public EditScriptDialog(RCE rce, LanguageIdentity identity, ICode code)
        : this(rce, identity, FolderOf(code.Uri), code.Uri?.GetEndpointTitle() ?? code.Title, null)
    {
    }

    private EditScriptDialog(RCE rce, LanguageIdentity identity, Uri folder, string name, IEnumerable<TemplateScript> templates)
        : base(rce)
    {
        _identity = identity;
        _folder = folder;
        _nameBox.Text = name;
        _okButton.Text = Rhino.UI.Localization.LocalizeString("OK", 477);

        var rows = new TableLayout { Style = "dialogs.tableContent" };
        rows.Rows.Add(new Label { Text = "Script Name:".Localize() });
        rows.Rows.Add(_nameBox);
        if (templates?.ToArray() is { Length: > 0 } items)
        {
            _templates.Items.Add("Empty".Localize());
            foreach (var item in items)
                _templates.Items.Add(new ListItem { Text = item.ToString(), Tag = item });
            _templates.SelectedIndex = 0;
            rows.Rows.Add(new Label { Text = "Template:".Localize() });
            rows.Rows.Add(_templates);
        }
        rows.Rows.Add(_error);
        rows.Rows.Add(null);
        rows.Rows.Add(new StackLayout { Orientation = Orientation.Horizontal, Items = { null, _okButton } });
        Content = rows;
        Size = new Size(350, -1);

        _nameBox.TextChanged += (s, e) => Validate();
        _okButton.Click += (s, e) => Submit();
        DefaultButton = _okButton;
        Validate();
    }

    protected override void Submit()
    {
        if (!Validate())
            return;

        var uri = new Uri(_folder, _nameBox.Text.Trim().Replace('\\', '/'));
        Script = new ScriptData
        {
            Uri = uri,
            Title = uri.GetEndpointTitle(),
            LanguageSpec = _identity,
            Text = (_templates.SelectedValue as ListItem)?.Tag is TemplateScript t ? new TextContainer(t.Template.Text) : null,
        };
        base.Submit();
    }

    /// <summary>
    /// The name is valid when it is not empty, names no folder unless relative paths are allowed,
    /// and ends in an extension of the dialog's language.
    /// </summary>
    private bool Validate()
    {
        string error = CheckName(_nameBox.Text?.Trim());
        _error.Text = error ?? string.Empty;
        _okButton.Enabled = error is null;
        return error is null;
    }

    private string CheckName(string name)
    {
        if (string.IsNullOrEmpty(name))
            return "Enter a script name".Localize();

        if (!AllowRelativePath && name.IndexOfAny(new[] { '/', '\\' }) >= 0)
            return "Script name can not contain a path".Localize();

        if (name.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
            return "Script name has invalid characters".Localize();

        var spec = RhinoCode.Languages.SpecOfExtension(Path.GetExtension(name));
        if (spec is null || !spec.Matches(_identity))
            return string.Format("Script name must end in an extension of {0}".Localize(), _identity.GetTitle());

        return null;
    }

    /// <summary>
    /// The folder of a path: itself when it is a folder, else the folder holding it.
    /// </summary>
    private static Uri FolderOf(Uri uri) => uri.AbsolutePath.EndsWith("/") ? uri : uri.GetParentUri();
}
