using Rhino.Runtime.Code.Languages;
using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor.Menus;

/// <summary>
/// A context menu of command items; its language menus list one item per language, titled by the
/// command text (a format taking the language title) and iconed by the active theme.
/// </summary>
class CommandContextMenu : BaseContextMenu
{
  protected static void BuildLanguageMenu(ISubmenu menu, IEnumerable<LanguageIdentity> languages, Action<LanguageIdentity> onClick, string commandText)
  {
    foreach (var language in languages)
    {
      var item = new CommandMenuItem(string.Empty)
      {
        Text = string.Format(commandText, language.GetTitle())
      };
      if (ThemeRegistry.ActiveTheme.TryGetIcon(language, out var icon, IconStyle.Default, IconSize.Menu))
        item.Image = icon;
      item.Click += (s, e) => onClick(language);
      menu.Items.Add(item);
    }
  }
}
