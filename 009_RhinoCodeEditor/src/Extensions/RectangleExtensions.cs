namespace RhinoCodeEditor.Extensions;

static class RectangleExtensions
{
  /// <summary>
  /// The top-left corner that centers a box of the size in the rectangle.
  /// </summary>
  public static Point AtCenter(this Rectangle rect, Size size) =>
    new Point(rect.X + (rect.Width - size.Width) / 2, rect.Y + (rect.Height - size.Height) / 2);
}
