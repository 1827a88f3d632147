using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Parameters.Hints;

using Rhino.Geometry;

namespace RhinoCodePlatform.Rhino3D.GH1.Converters;

/// <summary>
/// <see cref="Brep"/> hint and cast provider.
/// </summary>
public sealed class BrepConverter :
  BaseHintWrapper<GH_BrepHint, Param_Brep, Brep>
{
  /// <summary>
  /// With no id given, the converter identity comes from the hint's own id.
  /// </summary>
  public BrepConverter() : base(category: "Rhino.D", family: "rhino")
  { }
}
