// Stands in for the host SDK's Rhino.Geometry.Vector3f: a vector with single-precision components.
namespace Rhino.Geometry
{
  public struct Vector3f
  {
    public Vector3f(float x, float y, float z)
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
