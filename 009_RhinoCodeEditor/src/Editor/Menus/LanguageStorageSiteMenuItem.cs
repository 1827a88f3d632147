/*
 * Menu item bound to a language and a storage site. When clicked, it hands both to a
 * caller-supplied callback, site first.
 */
using System;
using Eto.Forms;
using rg = Rhino.Runtime.Code;

namespace RhinoCodeEditor.Editor.Menus;

internal class LanguageStorageSiteMenuItem : RhinoCodeEditor.Menus.BaseMenuItem
{
    private readonly rg.Languages.ILanguage _language;
    private readonly rg.Storage.IStorageSite _storagesite;
    private readonly Action<rg.Storage.IStorageSite, rg.Languages.ILanguage> _action;

    public LanguageStorageSiteMenuItem(rg.Languages.ILanguage lang, rg.Storage.IStorageSite storageSite, Action<rg.Storage.IStorageSite, rg.Languages.ILanguage> onClick)
    {
        _language = lang;
        _storagesite = storageSite;
        _action = onClick;
    }

    protected override void OnClick(EventArgs e)
    {
        // The base click handling runs before the callback, and both stored values are passed in
        // the callback's own parameter order.
        base.OnClick(e);
        _action(_storagesite, _language);
    }
}
