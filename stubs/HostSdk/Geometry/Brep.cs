// Stands in for the host SDK's Rhino.Geometry.Brep: the host's files here carry no surfaces, so a brep holds none.
namespace Rhino.Geometry
{
  public partial class Brep : GeometryBase
  {
    public override DocObjects.ObjectType ObjectType { get { return DocObjects.ObjectType.Brep; } }

    /// <summary>A brep with no faces is not valid.</summary>
    public bool IsValid { get { return false; } }
  }
}
