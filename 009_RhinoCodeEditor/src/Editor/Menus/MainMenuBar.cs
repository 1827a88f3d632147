using Eto.Forms;

namespace RhinoCodeEditor.Editor.Menus;

/// <summary>
/// The editor window's menu bar; the platform adds its application items.
/// </summary>
internal sealed class MainMenuBar : MenuBar
{
    public MainMenuBar(RCE rce)
    {
        IncludeSystemItems = MenuBarSystemItems.Common;
    }
}
