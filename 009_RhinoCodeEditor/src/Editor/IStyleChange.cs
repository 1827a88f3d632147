/*
 * Style change with its id and flags for theme, window and control board.
 */
namespace RhinoCodeEditor.Editor;

interface IStyleChange : IPropertyChange<StyleScope>
{
  Guid Id { get; }
  bool ThemeChanged { get; }
  bool WindowChanged { get; }
  bool ControlBoardChanged { get; }
}
