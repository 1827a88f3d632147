// Stands in for the host SDK's Rhino.Geometry.Point3f: a point with single-precision coordinates.
namespace Rhino.Geometry
{
  public struct Point3f
  {
    public Point3f(float x, float y, float z)
    {
      X = x;
      Y = y;
      Z = z;
    }

    public float X;
    public float Y;
    public float Z;
  }
}
