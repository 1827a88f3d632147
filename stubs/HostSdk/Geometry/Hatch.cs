// Stands in for the host SDK's Rhino.Geometry.Hatch: a filled region; nothing here fills it.
namespace Rhino.Geometry
{
  public class Hatch : GeometryBase
  {
    public override DocObjects.ObjectType ObjectType { get { return DocObjects.ObjectType.Hatch; } }
  }
}
