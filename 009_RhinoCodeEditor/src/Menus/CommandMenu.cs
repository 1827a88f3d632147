namespace RhinoCodeEditor.Menus;

/// <summary>
/// A sub menu of command items; a theme update reaches its command menus and items.
/// </summary>
class CommandMenu : BaseMenuItem
{
  public override void UpdateTheme()
  {
    foreach (var menu in Items.OfType<CommandMenu>())
      menu.UpdateTheme();

    foreach (var menu in Items.OfType<CommandMenuItem>())
      menu.UpdateTheme();
  }
}
