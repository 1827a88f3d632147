using Eto.Forms;
using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor.Editor.Menus;

/// <summary>
/// The editor window's menu bar; the platform adds its application items, and the control board a
/// host sets on the style adds its menu.
/// </summary>
internal sealed class MainMenuBar : MenuBar, IStyledControl
{
    private IControlMenu _hostMenu;

    public MainMenuBar(RCE rce)
    {
        IncludeSystemItems = MenuBarSystemItems.Common;
    }

    public StyleScope StyleScope => StyleScope.Theme | StyleScope.ControlBoard;

    public void UpdateStyle(RCE rce)
    {
        var menu = rce.ActiveStyle.ControlBoard?.MenuController;
        if (!ReferenceEquals(menu, _hostMenu))
        {
            if (_hostMenu is not null)
                Items.Remove(_hostMenu.MenuItem);
            if (menu is not null)
                Items.Add(menu.MenuItem);
            _hostMenu = menu;
        }

        if (_hostMenu is not null && ThemeRegistry.ActiveTheme is Theme theme)
            _hostMenu.Refresh(theme);
    }
}
