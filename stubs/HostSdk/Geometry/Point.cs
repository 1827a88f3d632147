// Stands in for the host SDK's Rhino.Geometry.Point: a point object.
namespace Rhino.Geometry
{
  public class Point : GeometryBase
  {
    public Point(Point3d location)
    {
      Location = location;
    }

    public Point3d Location { get; set; }

    public override DocObjects.ObjectType ObjectType { get { return DocObjects.ObjectType.Point; } }

    public override GeometryBase Duplicate()
    {
      return new Point(Location);
    }

    public override bool Translate(Vector3d translation)
    {
      Location = Location + translation;
      return true;
    }

    public override BoundingBox GetBoundingBox(bool accurate)
    {
      return new BoundingBox(Location, Location);
    }
  }
}
