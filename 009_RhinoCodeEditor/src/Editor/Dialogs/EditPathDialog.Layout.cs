using Rhino.Runtime.Code.Storage;

namespace RhinoCodeEditor.Editor.Dialogs;

sealed partial class EditPathDialog
{
    /// <summary>
    /// Opens on the path's own name; the new name is resolved against the folder that holds the
    /// path.
    /// </summary>
    public EditPathDialog(RCE rce, IStorageSiteMutableLibrary library, ILibraryPath path) : base(rce)
    {
        var uri = path.Uri;
        // A folder uri ends in a separator, so its parent is one level further up.
        _baseUri = new Uri(uri, uri.AbsolutePath.EndsWith("/") ? ".." : ".");
        _pathLabel = new Label { Text = "Path Name:".Localize() };
        _pathBox = new TextBox { Text = uri.GetEndpointTitle() };
        _okButton = new Button { Text = Rhino.UI.Localization.LocalizeString("OK", 477), Style = "dialogs.button" };

        _pathBox.TextChanged += OnTextChanged;
        _okButton.Click += OnOkClicked;
        OnTextChanged(_pathBox, EventArgs.Empty);

        Size = new Eto.Drawing.Size(350, -1);
        DefaultButton = _okButton;
        Content = new TableLayout
        {
            Style = "dialogs.tableContent",
            Rows = { _pathLabel, _pathBox, null, new StackLayout { Orientation = Orientation.Horizontal, Items = { null, _okButton } } }
        };
    }
}
