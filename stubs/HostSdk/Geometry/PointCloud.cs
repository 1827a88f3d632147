// Stands in for the host SDK's Rhino.Geometry.PointCloud (callers so far only name the type).
namespace Rhino.Geometry
{
  public partial class PointCloud
  {
  }
}
