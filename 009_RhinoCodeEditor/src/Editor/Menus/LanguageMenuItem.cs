/*
 * Menu item bound to one language that passes that language to a caller-supplied callback when
 * clicked.
 */
using System;
using Eto.Forms;
using rg = Rhino.Runtime.Code;

namespace RhinoCodeEditor.Editor.Menus;

internal class LanguageMenuItem : RhinoCodeEditor.Menus.BaseMenuItem
{
    private readonly rg.Languages.ILanguage _language;
    private readonly Action<rg.Languages.ILanguage> _action;

    public LanguageMenuItem(rg.Languages.ILanguage lang, Action<rg.Languages.ILanguage> onClick)
    {
        _language = lang;
        _action = onClick;
    }

    protected override void OnClick(EventArgs e)
    {
        // The base click handling runs first, and then the callback receives the stored language.
        base.OnClick(e);
        _action(_language);
    }
}
