// Stands in for the host SDK's Rhino.Geometry.Point3d: a point with double coordinates.
namespace Rhino.Geometry
{
  public struct Point3d
  {
    public Point3d(double x, double y, double z)
    {
      X = x;
      Y = y;
      Z = z;
    }

    public double X;
    public double Y;
    public double Z;
  }
}
