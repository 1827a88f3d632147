// Stands in for the host SDK's Rhino.ApplicationSettings.AppearanceSettings: the main window's position, taken from the host's main window when one is open.
using System.Drawing;

namespace Rhino.ApplicationSettings
{
  public static class AppearanceSettings
  {
    /// <summary>The bounds of the host's main window (the first open Windows Forms window); false when there is none.</summary>
    public static bool InitialMainWindowPosition(out Rectangle bounds)
    {
      var forms = System.Windows.Forms.Application.OpenForms;
      bounds = forms.Count > 0 ? forms[0].Bounds : Rectangle.Empty;
      return forms.Count > 0;
    }
  }
}
