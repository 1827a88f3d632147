/*
 * Tab page that wraps one language options panel. The tab title comes from the language identity,
 * and the style, update and reset calls are passed straight to the panel.
 */
using Eto.Drawing;
using Eto.Forms;
using RhinoCodeEditor.Editor.Controls;
using Rhino.Runtime.Code.Languages;
using RhinoCodeEditor.Controls;
using RhinoCodeEditor.Extensions;

namespace RhinoCodeEditor.Editor.Dialogs;

sealed class TabPageLanguage : BaseTabPageOptions
{
    private readonly LanguageOptionsPanel _opts;
    public LanguageIdentity LanguageId { get; }

    public TabPageLanguage(RCE b, LanguageIdentity identity)
    {
        _opts = new LanguageOptionsPanel(identity);
        // The options dialog reads LanguageId to wait until this language is ready before saving
        // the page.
        LanguageId = identity;
        Text = identity.GetTitle();
        Content = new TableLayout
        {
            Style = "dialogs.tableContent",
            Rows = { _opts }
        };
    }

    public override void UpdateStyle(RCE rce)
    {
        base.UpdateStyle(rce);
        _opts.UpdateStyle(rce);
    }

    public override void UpdateOptions()
    {
        _opts.UpdateOptions();
    }

    public override void ResetOptions()
    {
        _opts.ResetOptions();
    }
}
