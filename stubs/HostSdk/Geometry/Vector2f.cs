// Stands in for the host SDK's Rhino.Geometry.Vector2f: a vector in the plane with single-precision components.
namespace Rhino.Geometry
{
  public struct Vector2f
  {
    public Vector2f(float x, float y)
    {
      X = x;
      Y = y;
    }

    public float X;
    public float Y;
  }
}
