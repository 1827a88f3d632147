namespace RhinoCodeEditor.Extensions;

static class StringExtensions
{
  /// <summary>
  /// The text, cut short with an ellipsis so it measures no wider than the width in the font; an
  /// empty text when not even the ellipsis fits.
  /// </summary>
  public static string FitText(this string text, Font font, float width)
  {
    if (string.IsNullOrEmpty(text) || font.MeasureString(text).Width <= width)
      return text;

    const string ellipsis = "\u2026";
    for (var length = text.Length - 1; length > 0; length--)
    {
      var candidate = text.Substring(0, length) + ellipsis;
      if (font.MeasureString(candidate).Width <= width)
        return candidate;
    }

    return font.MeasureString(ellipsis).Width <= width ? ellipsis : string.Empty;
  }
}
