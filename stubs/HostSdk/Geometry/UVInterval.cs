// Stands in for the host SDK's Rhino.Geometry.UVInterval: a pair of intervals, one along U and one along V.
namespace Rhino.Geometry
{
  public struct UVInterval
  {
    public UVInterval(Interval u, Interval v)
    {
      U = u;
      V = v;
    }

    public Interval U { get; set; }
    public Interval V { get; set; }
  }
}
