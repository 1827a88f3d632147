using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Parameters.Hints;

using Rhino.Geometry;

namespace RhinoCodePlatform.Rhino3D.GH1.Converters;

/// <summary>
/// <see cref="Mesh"/> hint and cast provider.
/// </summary>
public sealed class MeshConverter :
  BaseHintWrapper<GH_MeshHint, Param_Mesh, Mesh>
{
  /// <summary>
  /// With no id given, the converter identity comes from the hint's own id.
  /// </summary>
  public MeshConverter() : base(category: "Rhino.D", family: "rhino")
  { }
}
