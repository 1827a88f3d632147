namespace RhinoCodeEditor.Extensions;

static class ColorExtensions
{
  public static System.Drawing.Color ToDisplayColor(this Color color) =>
    System.Drawing.Color.FromArgb(color.Ab, color.Rb, color.Gb, color.Bb);

  public static Color ToEtoColor(this System.Drawing.Color color) =>
    Color.FromArgb(color.R, color.G, color.B, color.A);

  /// <summary>
  /// The colour with its alpha set to the fraction (0 transparent, 1 opaque).
  /// </summary>
  public static Color WithAlpha(this Color color, float alpha) => new Color(color, alpha);
}
