// Stands in for the host SDK's Rhino.Geometry.Point2f: a point in the plane with single-precision coordinates.
namespace Rhino.Geometry
{
  public struct Point2f
  {
    public Point2f(float x, float y)
    {
      X = x;
      Y = y;
    }

    public float X;
    public float Y;
  }
}
