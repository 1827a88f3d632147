/*
 * Which side, left or right, a control board tray sits on.
 */
namespace RhinoCodeEditor.Controls;

enum ControlBoardTraySide
{
  Left,
  Right
}
