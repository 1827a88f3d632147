using System;

namespace RhinoCodeEditor.Controls;

/// <summary>
/// A text box for a web link: empty, or an absolute http(s) address.
/// </summary>
public class ValidatedUrlBox : ValidatedTextBox
{
    public override void Validate()
    {
        if (string.IsNullOrEmpty(Text))
            return;

        if (!Uri.TryCreate(Text, UriKind.Absolute, out var uri) || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
            throw new Exception(Rhino.UI.Localization.LocalizeString("Enter a valid web address", 1));
    }
}
