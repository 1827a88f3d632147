using RhinoCodeEditor.Commands;
using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor.Dialogs;

/// <summary>
/// A prompt item that shows a command's title and icon and runs the command when selected.
/// </summary>
class CommandPromptItem : PromptItem
{
  protected readonly BaseCommand m_command;

  public CommandPromptItem(BaseCommand command)
  {
    m_command = command;
    Title = command.Title;
    ToolTip = command.Description;
  }

  public override void UpdateTheme()
  {
    base.UpdateTheme();
    if (ThemeRegistry.ActiveTheme is Theme theme
          && theme.TryGetIcon(m_command.IconId, out var icon, IconStyle.Default, IconSize.Compact))
      Image = icon;
  }

  protected override void OnSelected()
  {
    base.OnSelected();
    if (m_command.Enabled)
      m_command.Execute();
  }
}
