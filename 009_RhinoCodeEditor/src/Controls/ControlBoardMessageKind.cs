/*
 * Kinds of message the control board can show, from Ok to Error.
 */
namespace RhinoCodeEditor.Controls;

enum ControlBoardMessageKind
{
  Ok = 0,
  Information = 1,
  Warning = 2,
  PlatformError = 3,
  Error = 4,
}
