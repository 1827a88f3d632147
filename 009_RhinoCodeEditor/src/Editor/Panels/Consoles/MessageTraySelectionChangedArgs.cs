/*
 * Selection event data from a console tray: the tray type, the chosen row, and that row's
 * diagnostic copied out for direct access.
 */
using Rhino.Runtime.Code.Diagnostics;

namespace RhinoCodeEditor.Editor.Panels.Consoles;

internal sealed class MessageTraySelectionChangedArgs : EventArgs
{
  public ConsoleTray TrayType { get; }
  public MessageTrayItem Item { get; }
  public Diagnostic Diagnostic { get; }

  public MessageTraySelectionChangedArgs(ConsoleTray tray, MessageTrayItem item)
  {
    TrayType = tray;
    Item = item;
    Diagnostic = item.Diagnostic;
  }
}
