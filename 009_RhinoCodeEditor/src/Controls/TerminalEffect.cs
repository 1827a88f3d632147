/*
 * Terminal effect codes for a reset and for setting the foreground or background color.
 */
namespace RhinoCodeEditor.Controls;

enum TerminalEffect
{
  Reset = 0,
  /// <summary>
  /// ForegroundColor
  /// </summary>
  SetForground = 38,
  SetBackground = 48
}
