// Stands in for the host SDK's Rhino.Geometry.TextDot: a text label at a point.
namespace Rhino.Geometry
{
  public class TextDot : GeometryBase
  {
    public TextDot(string text, Point3d location)
    {
      Text = text;
      Point = location;
    }

    public string Text { get; set; }
    public Point3d Point { get; set; }

    public override DocObjects.ObjectType ObjectType { get { return DocObjects.ObjectType.TextDot; } }
  }
}
