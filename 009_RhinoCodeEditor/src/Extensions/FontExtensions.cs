/*
 * Converts fonts between the runtime's display font and Eto's, passing only family and size;
 * WithStyle rebuilds an Eto font in a new style.
 */
namespace RhinoCodeEditor.Extensions;

static class FontExtensions
{
  public static Eto.Drawing.Font ToEtoFont(this Rhino.Runtime.Code.Display.Font font)
  {
    return new Eto.Drawing.Font(font.Family, font.Size);
  }

  public static Eto.Drawing.Font WithStyle(this Eto.Drawing.Font font, Eto.Drawing.FontStyle style)
  {
    return new Eto.Drawing.Font(font.Family, font.Size, style);
  }

  /// <summary>
  /// Style is not passed on, so bold or italic is lost.
  /// </summary>
  public static Rhino.Runtime.Code.Display.Font ToDisplayFont(this Eto.Drawing.Font font)
  {
    return new Rhino.Runtime.Code.Display.Font(font.FamilyName, font.Size);
  }
}
