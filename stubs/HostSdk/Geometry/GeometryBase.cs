// Stands in for the host SDK's Rhino.Geometry.GeometryBase: the base of geometry objects.
namespace Rhino.Geometry
{
  public abstract partial class GeometryBase : Runtime.CommonObject
  {
  }
}
