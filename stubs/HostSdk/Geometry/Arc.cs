// Stands in for the host SDK's Rhino.Geometry.Arc: part of a circle, from angle zero to its sweep angle.
namespace Rhino.Geometry
{
  public struct Arc
  {
    public Arc(Circle circle, double angleRadians)
    {
      Plane = circle.Plane;
      Radius = circle.Radius;
      Angle = angleRadians;
    }

    public Plane Plane;
    public double Radius;
    /// <summary>The sweep angle in radians.</summary>
    public double Angle;

    public double Length { get { return System.Math.Abs(Angle * Radius); } }
  }
}
