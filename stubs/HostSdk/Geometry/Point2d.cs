// Stands in for the host SDK's Rhino.Geometry.Point2d: a point in the plane with double coordinates.
namespace Rhino.Geometry
{
  public struct Point2d
  {
    public Point2d(double x, double y)
    {
      X = x;
      Y = y;
    }

    public double X;
    public double Y;
  }
}
