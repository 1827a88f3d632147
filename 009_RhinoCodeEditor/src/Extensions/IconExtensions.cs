namespace RhinoCodeEditor.Extensions;

/// <summary>
/// Recolours icons frame by frame, keeping each pixel's transparency.
/// </summary>
public static class IconExtensions
{
  /// <summary>
  /// The icon in one colour: every pixel takes <paramref name="color"/> and keeps its alpha.
  /// </summary>
  public static Icon FillIcon(this Icon icon, Color color) =>
    Map(icon, c => new Color(color, c.A));

  /// <summary>
  /// The icon at half its opacity, as disabled controls show it.
  /// </summary>
  public static Icon DimIcon(this Icon icon) =>
    Map(icon, c => new Color(c, c.A * 0.5f));

  static Icon Map(Icon icon, Func<Color, Color> map)
  {
    var frames = icon.Frames.Select(frame =>
    {
      var source = frame.Bitmap;
      var bitmap = new Bitmap(source.Width, source.Height, PixelFormat.Format32bppRgba);
      for (int y = 0; y < source.Height; y++)
        for (int x = 0; x < source.Width; x++)
          bitmap.SetPixel(x, y, map(source.GetPixel(x, y)));

      return new IconFrame(frame.Scale, bitmap);
    });

    return new Icon(frames.ToList());
  }
}
