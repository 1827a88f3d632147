// Stands in for the host's Eto fonts and colour conversions (Rhino.UI.EtoFonts, EtoExtensions).
namespace Rhino.UI
{
  public static class EtoFonts
  {
    public static Eto.Drawing.Font NormalFont => Eto.Drawing.SystemFonts.Default();
  }

  public static class EtoExtensions
  {
    public static System.Drawing.Color ToSystemDrawing(this Eto.Drawing.Color color)
    {
      return System.Drawing.Color.FromArgb(color.ToArgb());
    }

    public static Eto.Drawing.Color ToEto(this System.Drawing.Color color)
    {
      return Eto.Drawing.Color.FromArgb(color.R, color.G, color.B, color.A);
    }
  }
}
