// Stands in for the host SDK's Rhino.Geometry.Plane: an origin and three unit axes.
namespace Rhino.Geometry
{
  public struct Plane
  {
    /// <summary>The plane through three points: x axis towards the second, y axis in the plane towards the third.</summary>
    public Plane(Point3d origin, Point3d xPoint, Point3d yPoint)
    {
      Origin = origin;
      XAxis = xPoint - origin;
      XAxis.Unitize();
      ZAxis = Vector3d.CrossProduct(XAxis, yPoint - origin);
      ZAxis.Unitize();
      YAxis = Vector3d.CrossProduct(ZAxis, XAxis);
    }

    /// <summary>The world xy plane: origin at zero, axes along x, y and z.</summary>
    public static Plane WorldXY { get { return new Plane(new Point3d(0, 0, 0), new Point3d(1, 0, 0), new Point3d(0, 1, 0)); } }

    public Point3d Origin;
    public Vector3d XAxis;
    public Vector3d YAxis;
    public Vector3d ZAxis;

    /// <summary>Signed distance from the plane, positive on the side the z axis points to.</summary>
    public double DistanceTo(Point3d point)
    {
      return (point - Origin) * ZAxis;
    }
  }
}
