/*
 * Text console contract covering plain, error and line writes, copy and clear, font and zoom, and
 * events for the context menu, added error text and clearing. TerminalEventHandler passes the
 * terminal that raised the event.
 */
using Rhino.Runtime.Code.Execution;

namespace RhinoCodeEditor.Controls;

delegate void TerminalEventHandler(ITerminal terminal);

interface ITerminal
{
  string Text { get; }

  bool HasText { get; }

  Font Font { get; set; }

  float Zoom { get; set; }

  void Write(string text);

  void WriteError(string text);

  void WriteLine(string text);

  void CopyText();

  void ClearText();

  event EventHandler<MouseEventArgs> ContextMenu;

  event TerminalEventHandler ErrorTextAdded;

  event TerminalEventHandler TextCleared;

}
