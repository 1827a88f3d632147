namespace RhinoCodeEditor.Extensions;

static class RectangleExtensions
{
  /// <summary>
  /// The top-left corner that centers a box of the size in the rectangle.
  /// </summary>
  public static Point AtCenter(this Rectangle rect, Size size) =>
    new Point(rect.X + (rect.Width - size.Width) / 2, rect.Y + (rect.Height - size.Height) / 2);

  public static PointF AtCenter(this RectangleF rect, RectangleF inner) => rect.AtCenter(inner.Size);

  /// <summary>
  /// The top-left corner that centers a box of the size in the rectangle.
  /// </summary>
  public static PointF AtCenter(this RectangleF rect, SizeF size) =>
    new PointF(rect.X + (rect.Width - size.Width) / 2, rect.Y + (rect.Height - size.Height) / 2);
}
