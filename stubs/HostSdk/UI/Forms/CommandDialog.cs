// Stands in for the host SDK's Rhino.UI.Forms.CommandDialog: an Eto dialog with OK and Cancel that a command shows; the headless host reads the button from the command line.
using System.ComponentModel;
using Rhino.Commands;

namespace Rhino.UI.Forms
{
  public class CommandDialog : Eto.Forms.Dialog<Result>
  {
    /// <summary>
    /// Shows the dialog over the owner and returns Success for OK, Cancel otherwise. With no screen,
    /// the button is the next command-line line: empty or "OK" presses OK, anything else Cancel.
    /// The dialog then closes as a window system would close it, raising Closing and Closed.
    /// </summary>
    public Result ShowSemiModal(RhinoDoc doc, Eto.Forms.Window owner)
    {
      Owner = owner;
      string line = Input.CommandLineInput.ReadLine(Title + " (OK Cancel)");
      Result = line != null && (line.Length == 0 || string.Equals(line, "OK", System.StringComparison.OrdinalIgnoreCase)) ? Result.Success : Result.Cancel;
      var closing = new CancelEventArgs();
      OnClosing(closing);
      if (!closing.Cancel)
        OnClosed(System.EventArgs.Empty);
      return Result;
    }
  }
}
