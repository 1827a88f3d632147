/*
 * Dialog that turns typed text into a URI resolved against a base URI. OK is enabled only while
 * the text box is not empty.
 */
using System.ComponentModel;
using Eto.Forms;
using Rhino.Runtime.Code.Storage;

namespace RhinoCodeEditor.Editor.Dialogs;

sealed partial class EditPathDialog : BaseRCEDialog
{
    private readonly Label _pathLabel;
    private readonly TextBox _pathBox;
    private readonly Button _okButton;
    private readonly Uri _baseUri;
    public Uri? Uri { get; private set; }

    protected override void Submit()
    {
        var path = _pathBox.Text;

        // Empty text leaves Uri null, but submission still goes ahead.
        if (!string.IsNullOrEmpty(path))
        {
            path = path.ToDirectoryPath();
            // Under the Uri combining rules, a relative path resolves against _baseUri and an
            // absolute one replaces it.
            Uri = new Uri(_baseUri, path);
        }
        
        base.Submit();
    }

    private void OnTextChanged(object sender, EventArgs e)
    {
        _okButton.Enabled = !string.IsNullOrEmpty(_pathBox.Text);
    }

    private void OnOkClicked(object sender, EventArgs e)
    {
        Submit();
    }
}
