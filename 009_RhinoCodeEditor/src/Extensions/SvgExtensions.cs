using Eto.Drawing;
using Appearance = Rhino.Runtime.Code.Display.Appearance;
using Svg = Rhino.Runtime.Code.Display.Svg;

namespace RhinoCodeEditor.Extensions;

/// <summary>
/// SVG images as bitmaps. No SVG renderer is at hand (see Themes/SVGIcons): the bitmap has the
/// size asked for and blank (transparent) content, as SVGIcons gives where its native renderer is
/// missing.
/// </summary>
public static class SvgExtensions
{
  public static Bitmap ToEtoBitmap(this Svg svg, Size size, Appearance appearance) =>
    new Bitmap(size.Width, size.Height, PixelFormat.Format32bppRgba);

  public static Bitmap ToEtoBitmap(this Svg svg, Size size) => svg.ToEtoBitmap(size, Appearance.Light);

  /// <summary>
  /// The icon's first frame as a System.Drawing bitmap.
  /// </summary>
  public static System.Drawing.Bitmap ToSD(this Icon icon) => icon.Frames.First().Bitmap.ToSD();

  /// <summary>
  /// The runtime's encoded bitmap bytes as a System.Drawing bitmap.
  /// </summary>
  public static System.Drawing.Bitmap ToSDBitmap(this Rhino.Runtime.Code.Display.Bitmap bitmap)
  {
    using var stream = new MemoryStream(bitmap.Bytes);
    return new System.Drawing.Bitmap(stream);
  }

  /// <summary>
  /// The bitmap as a System.Drawing bitmap, pixel by pixel.
  /// </summary>
  public static System.Drawing.Bitmap ToSD(this Bitmap bitmap)
  {
    var result = new System.Drawing.Bitmap(bitmap.Width, bitmap.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
    using var data = bitmap.Lock();
    for (int y = 0; y < bitmap.Height; y++)
      for (int x = 0; x < bitmap.Width; x++)
        result.SetPixel(x, y, System.Drawing.Color.FromArgb(data.GetPixel(x, y).ToArgb()));

    return result;
  }
}
