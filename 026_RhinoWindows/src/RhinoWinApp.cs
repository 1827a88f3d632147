using System.Windows.Forms;

namespace RhinoWindows
{
  /// <summary>
  /// The host application as the Windows layer sees it.
  /// </summary>
  public static class RhinoWinApp
  {
    /// <summary>
    /// The host's main window as a Win32 owner; null while there is none.
    /// </summary>
    public static IWin32Window MainWindow => Forms.WindowsInterop.ObjectAsIWin32Window(Rhino.RhinoApp.MainWindowHandle());
  }
}
