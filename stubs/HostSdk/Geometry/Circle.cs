// Stands in for the host SDK's Rhino.Geometry.Circle: a circle on a plane.
namespace Rhino.Geometry
{
  public struct Circle
  {
    public Circle(Plane plane, double radius)
    {
      Plane = plane;
      Radius = radius;
    }

    public Plane Plane;
    public double Radius;

    public Point3d Center { get { return Plane.Origin; } }
    public double Circumference { get { return 2.0 * System.Math.PI * System.Math.Abs(Radius); } }
  }
}
