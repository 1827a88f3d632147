using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Parameters.Hints;

using Rhino.Geometry;

namespace RhinoCodePlatform.Rhino3D.GH1.Converters;

/// <summary>
/// <see cref="Extrusion"/> hint and cast provider.
/// </summary>
public sealed class ExtrusionConverter :
  BaseHintWrapper<GH_ExtrusionHint, Param_Extrusion, Extrusion>
{
  /// <summary>
  /// With no id given, the converter identity comes from the hint's own id and name.
  /// </summary>
  public ExtrusionConverter() : base(category: "Rhino.D", family: "rhino")
  { }
}
