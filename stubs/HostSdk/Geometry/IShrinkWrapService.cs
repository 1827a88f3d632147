// Stands in for the host SDK's Rhino.Geometry.IShrinkWrapService: what a shrink-wrap plug-in's service object offers.
using System.Collections.Generic;

namespace Rhino.Geometry
{
  public interface IShrinkWrapService
  {
    Mesh ShrinkWrap(Mesh mesh, ShrinkWrapParameters parameters);
    Mesh ShrinkWrap(IEnumerable<Mesh> meshes, ShrinkWrapParameters parameters);
    Mesh ShrinkWrap(PointCloud pointCloud, ShrinkWrapParameters parameters);
    Mesh ShrinkWrap(IEnumerable<GeometryBase> geometryBases, ShrinkWrapParameters parameters, MeshingParameters meshingParameters);
  }
}
