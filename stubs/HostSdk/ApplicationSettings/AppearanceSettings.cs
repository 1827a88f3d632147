// Stands in for the host SDK's Rhino.ApplicationSettings.AppearanceSettings: the main window's position, taken from the host's main window when one is open.
using System.Drawing;

namespace Rhino.ApplicationSettings
{
  public static class AppearanceSettings
  {
    /// <summary>The host's interface language (the culture identifier of the user's interface language).</summary>
    public static int LanguageIdentifier => System.Globalization.CultureInfo.CurrentUICulture.LCID;

    /// <summary>The host's paint colours (its light scheme; the scheme does not change here).</summary>
    static readonly System.Collections.Generic.Dictionary<PaintColor, Color> s_paint = new System.Collections.Generic.Dictionary<PaintColor, Color>
    {
      [PaintColor.NormalBorder] = Color.FromArgb(160, 160, 160),
      [PaintColor.PanelBackground] = Color.FromArgb(240, 240, 240),
      [PaintColor.TextEnabled] = Color.FromArgb(0, 0, 0),
      [PaintColor.TextDisabled] = Color.FromArgb(109, 109, 109),
      [PaintColor.EditBoxBackground] = Color.FromArgb(255, 255, 255),
      [PaintColor.EditLightFill] = Color.FromArgb(255, 255, 255),
      [PaintColor.BarTextFieldBackground] = Color.FromArgb(255, 255, 255),
      [PaintColor.MouseOverControlBorder] = Color.FromArgb(0, 120, 215),
    };

    public static Color GetPaintColor(PaintColor whichColor) => s_paint[whichColor];

    /// <summary>The bounds of the host's main window (the first open Windows Forms window); false when there is none.</summary>
    public static bool InitialMainWindowPosition(out Rectangle bounds)
    {
      var forms = System.Windows.Forms.Application.OpenForms;
      bounds = forms.Count > 0 ? forms[0].Bounds : Rectangle.Empty;
      return forms.Count > 0;
    }
  }
}
