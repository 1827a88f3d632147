namespace RhinoCodeEditor.Extensions;

static class FontExtensions
{
  public static Eto.Drawing.Font ToEtoFont(this Rhino.Runtime.Code.Display.Font font)
  {
    return new Eto.Drawing.Font(font.Family, font.Size);
  }
}
