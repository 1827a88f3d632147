// Stands in for the host SDK's Rhino.Geometry.MeshingParameters: how breps are meshed (the brep stand-in has nothing to mesh).
namespace Rhino.Geometry
{
  public class MeshingParameters
  {
    public static MeshingParameters Default { get { return new MeshingParameters(); } }
  }
}
