// Stands in for the host SDK's Rhino.Geometry.Surface: like the brep stand-in, it carries no surface data.
namespace Rhino.Geometry
{
  public class Surface : GeometryBase
  {
    public override DocObjects.ObjectType ObjectType { get { return DocObjects.ObjectType.Surface; } }
  }
}
