// Stands in for the host SDK's Rhino.UI.RhinoEtoApp: the host's main window as an Eto window.
namespace Rhino.UI
{
  public static class RhinoEtoApp
  {
    static Eto.Forms.Form s_main_window;

    /// <summary>The host's main window, made on first use on the running Eto platform.</summary>
    public static Eto.Forms.Window MainWindow
    {
      get { return s_main_window ?? (s_main_window = new Eto.Forms.Form { Title = "Main window" }); }
    }
  }
}
