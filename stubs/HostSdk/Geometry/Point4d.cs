// Stands in for the host SDK's Rhino.Geometry.Point4d: a point with a weight (homogeneous coordinates).
namespace Rhino.Geometry
{
  public struct Point4d
  {
    public Point4d(double x, double y, double z, double w)
    {
      X = x;
      Y = y;
      Z = z;
      W = w;
    }

    public double X;
    public double Y;
    public double Z;
    public double W;
  }
}
