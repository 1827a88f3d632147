// Stands in for the host SDK's Rhino.Geometry.Extrusion: like the brep stand-in, it holds no surfaces.
namespace Rhino.Geometry
{
  public class Extrusion : GeometryBase
  {
    public override DocObjects.ObjectType ObjectType { get { return DocObjects.ObjectType.Extrusion; } }

    public Brep ToBrep()
    {
      return new Brep();
    }
  }
}
