// Stands in for the host SDK's Rhino.Geometry.LineCurve: a curve along one line.
namespace Rhino.Geometry
{
  public class LineCurve : Curve
  {
    public LineCurve(Line line)
    {
      Line = line;
    }

    public Line Line { get; }
  }
}
