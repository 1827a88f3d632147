/*
 * Menu controller that owns a button menu item and refreshes it for a theme.
 */
using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor.Editor;

interface IControlMenu
{
  ButtonMenuItem MenuItem { get; }

  void Refresh(Theme theme);
}
