using RhinoCodeEditor.Commands;
using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor.Controls;

/// <summary>
/// A tool bar item bound to a command, showing the command's compact icon in the active theme.
/// </summary>
class CommandToolItem : ButtonToolItem, IThemedControl
{
  readonly BaseCommand m_command;

  public CommandToolItem(BaseCommand command) : base(command)
  {
    m_command = command;
    UpdateTheme();
  }

  public void UpdateTheme()
  {
    if (ThemeRegistry.ActiveTheme is Theme theme
          && theme.TryGetIcon(m_command.IconId, out var icon, IconStyle.Default, IconSize.Compact))
      Image = icon;
  }
}
