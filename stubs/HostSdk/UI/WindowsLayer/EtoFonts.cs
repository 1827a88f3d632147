// Stands in for the host's Eto fonts and colour and screen-rectangle conversions (Rhino.UI.EtoFonts, EtoExtensions).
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

    /// <summary>A screen rectangle in device pixels as logical units; the host's screens here have one pixel per unit.</summary>
    public static Eto.Drawing.Rectangle ToEtoScreen(this System.Drawing.Rectangle rectangle)
    {
      return new Eto.Drawing.Rectangle(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
    }

    /// <summary>A rectangle in the screen's logical units as device pixels (scaled by the screen's pixels per unit).</summary>
    public static System.Drawing.Rectangle ToSystemDrawingScreen(this Eto.Drawing.Rectangle rectangle, Eto.Forms.Screen screen)
    {
      var scale = screen?.LogicalPixelSize ?? 1f;
      return System.Drawing.Rectangle.Round(new System.Drawing.RectangleF(rectangle.X * scale, rectangle.Y * scale, rectangle.Width * scale, rectangle.Height * scale));
    }
  }
}
