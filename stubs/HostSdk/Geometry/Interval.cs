// Stands in for the host SDK's Rhino.Geometry.Interval: a numeric domain from T0 to T1.
namespace Rhino.Geometry
{
  public struct Interval
  {
    public Interval(double t0, double t1)
    {
      T0 = t0;
      T1 = t1;
    }

    public double T0 { get; set; }
    public double T1 { get; set; }
  }
}
