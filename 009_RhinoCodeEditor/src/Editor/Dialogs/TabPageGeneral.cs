/*
 * Shows the three source-editor switches shared by every language. Each switch gets its default
 * from RCE.DefaultOptions and its current value from RCE.SharedOptions when the page is built.
 * UpdateOptions writes the switches back into the shared options. ResetOptions passes null to
 * every switch, and UpdateStyle re-themes each one after the base page.
 */
using RhinoCodeEditor.Editor.Controls;

namespace RhinoCodeEditor.Editor.Dialogs;

/// <summary>
/// The options every language shares: the source editor switches that apply wherever a language
/// sets none of its own.
/// </summary>
sealed class TabPageGeneral : BaseTabPageOptions
{
    private readonly OptionSelector _whiteSpaces = new(Rhino.UI.Localization.LocalizeString("Show White Spaces", 328));
    private readonly OptionSelector _indentationGuides = new(Rhino.UI.Localization.LocalizeString("Show Indentation Guides", 686));
    private readonly OptionSelector _minimap = new(Rhino.UI.Localization.LocalizeString("Show Minimap", 330));

    public TabPageGeneral(RCE rce)
    {
        Text = "General".Localize();

        // Defaults are read from DefaultOptions while current values come from SharedOptions, so a
        // switch can tell a changed value from its default.
        var defaults = RCE.DefaultOptions.EditorOptions;
        _whiteSpaces.DefaultValue = defaults.WhiteSpaces;
        _indentationGuides.DefaultValue = defaults.IndentationGuides;
        _minimap.DefaultValue = defaults.MiniMap;

        var options = RCE.SharedOptions.EditorOptions;
        _whiteSpaces.Set(options.WhiteSpaces);
        _indentationGuides.Set(options.IndentationGuides);
        _minimap.Set(options.MiniMap);

        // The trailing null row is an empty row that takes up the remaining height, which keeps
        // the three switches at the top.
        Content = new TableLayout
        {
            Style = "dialogs.tableContent",
            Rows = { _whiteSpaces, _indentationGuides, _minimap, null }
        };
    }

    public override void UpdateStyle(RCE rce)
    {
        base.UpdateStyle(rce);
        _whiteSpaces.UpdateTheme();
        _indentationGuides.UpdateTheme();
        _minimap.UpdateTheme();
    }

    /// <summary>
    /// Only the switches of this page change; the shared options keep the rest.
    /// </summary>
    public override void UpdateOptions()
    {
        // The record copy is assigned back to the property, so SharedOptions ends up holding a new
        // EditorOptions instance.
        RCE.SharedOptions.EditorOptions = RCE.SharedOptions.EditorOptions with
        {
            WhiteSpaces = _whiteSpaces.Get(),
            IndentationGuides = _indentationGuides.Get(),
            MiniMap = _minimap.Get(),
        };
    }

    public override void ResetOptions()
    {
        _whiteSpaces.Set(null);
        _indentationGuides.Set(null);
        _minimap.Set(null);
    }
}
