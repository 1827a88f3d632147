/*
 * Whether the control board shows its progress at the top or the bottom.
 */
namespace RhinoCodeEditor.Controls;

enum ControlBoardProgressLocation
{
  Top,
  Bottom,
}
