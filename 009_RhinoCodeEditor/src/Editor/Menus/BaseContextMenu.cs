/*
 * Base for editor context menus, styled at theme scope. Two static helpers fill a submenu with one
 * item per editable registered language that passes the given spec. Each item shows the active
 * theme's icon and runs a click callback. The second helper adds these items under a disabled
 * label for every storage site that can open a Form, and that callback also receives the site.
 */
using System;
using Eto.Forms;
using Rhino.Runtime.Code;
using RhinoCodeEditor.Extensions;
using RhinoCodeEditor.Interface;
using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor.Editor.Menus;

internal abstract class BaseContextMenu : RhinoCodeEditor.Menus.BaseContextMenu, IStyledControl
{
    // Make a submenu based on code
    protected static void BuildLanguageMenu(ISubmenu menu, Rhino.Runtime.Code.Languages.LanguageSpec languageSpec, Action<Rhino.Runtime.Code.Languages.ILanguage> onClick)
    {
        // Get registered languages
        var languages = RCE.EditableRegisteredLanguages.WherePasses(languageSpec);
        // TryGetIcon's result is ignored, so a language without a themed icon gets whatever value
        // the call leaves in icon.
        foreach (var lang in languages)
        {
            ThemeRegistry.ActiveTheme.TryGetIcon(
                lang.Id, out var icon,
                IconStyle.Default, IconSize.Menu);
            var item = new LanguageMenuItem(lang, onClick)
            {
                Text = lang.GetTitle(),
                Image = icon
            };
            menu.Items.Add(item);
        }
    }

    // Make a submenu based on code and storage site
    protected static void BuildLanguageFromStorageMenu(ISubmenu menu, Rhino.Runtime.Code.Languages.LanguageSpec languageSpec, Action<Rhino.Runtime.Code.Storage.IStorageSite, Rhino.Runtime.Code.Languages.ILanguage> onClick)
    {
        // Get storage sites
        var storageSites = RhinoCode.StorageSites.WhereCanOpen<Form>();
        // The languages are queried again for each site. For example, 2 sites and 3 languages give
        // 2 labels plus 6 items, and no sites give an empty menu.
        foreach (var storageSite in storageSites)
        {
            // Add submenu label
            menu.Items.Add(new LabelMenuItem { Text = storageSite.Id.Name });

            // Get registered languages
            var languages = RCE.EditableRegisteredLanguages.WherePasses(languageSpec);

            // Add submenu items
            foreach (var lang in languages)
            {
                ThemeRegistry.ActiveTheme.TryGetIcon(
                    lang.Id, out var icon,
                    IconStyle.Default, IconSize.Menu);
                var item = new LanguageStorageSiteMenuItem(lang, storageSite, onClick)
                {
                    Text = lang.GetTitle(),
                    Image = icon
                };
                menu.Items.Add(item);
            }
        }
    }

    /// <summary>
    /// Virtual so a subclass can pick another scope or restyle differently.
    /// </summary>
    public virtual StyleScope StyleScope => StyleScope.Theme;

    public virtual void UpdateStyle(RCE rce)
    {
        UpdateTheme();
    }
}
