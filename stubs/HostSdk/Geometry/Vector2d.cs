// Stands in for the host SDK's Rhino.Geometry.Vector2d: a vector in the plane with double components.
namespace Rhino.Geometry
{
  public struct Vector2d
  {
    public Vector2d(double x, double y)
    {
      X = x;
      Y = y;
    }

    public double X;
    public double Y;
  }
}
