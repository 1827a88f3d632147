using RhinoCodeEditor.Commands;
using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor.Menus;

/// <summary>
/// A menu item bound to a command, or a plain item showing an icon by id; the icon comes from the
/// active theme at menu size.
/// </summary>
class CommandMenuItem : BaseMenuItem
{
  public CommandMenuItem(BaseCommand command) : base(command)
  {
    IconId = command.IconId;
    UpdateTheme();
  }

  public CommandMenuItem(string iconId)
  {
    IconId = iconId;
    UpdateTheme();
  }

  public string IconId { get; }

  public override void UpdateTheme()
  {
    if (!string.IsNullOrEmpty(IconId)
          && ThemeRegistry.ActiveTheme is Theme theme
          && theme.TryGetIcon(IconId, out var icon, IconStyle.Default, IconSize.Menu))
      Image = icon;
  }
}
