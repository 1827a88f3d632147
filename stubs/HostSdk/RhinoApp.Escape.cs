// Stands in for the host SDK's escape key event: raised when Escape is pressed on the host's command line.
using System;

namespace Rhino
{
  public static partial class RhinoApp
  {
    public static event EventHandler EscapeKeyPressed;

    /// <summary>Escape was pressed on the command line (an ESC character for a line).</summary>
    internal static void OnEscapeKeyPressed()
    {
      EscapeKeyPressed?.Invoke(null, EventArgs.Empty);
    }
  }
}
