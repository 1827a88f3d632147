// Stands in for the host SDK's Rhino.Geometry.SubD: it holds no control net.
namespace Rhino.Geometry
{
  public class SubD : GeometryBase
  {
    public override DocObjects.ObjectType ObjectType { get { return DocObjects.ObjectType.SubD; } }
  }
}
