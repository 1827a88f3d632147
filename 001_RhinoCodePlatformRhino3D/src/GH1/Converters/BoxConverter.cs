using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Parameters.Hints;

using Rhino.Geometry;

namespace RhinoCodePlatform.Rhino3D.GH1.Converters;

/// <summary>
/// <see cref="Box"/> hint and cast provider.
/// </summary>
public sealed class BoxConverter :
  BaseHintWrapper<GH_BoxHint, Param_Box, Box>
{
  /// <summary>
  /// With no id given, the converter identity comes from the hint's own id.
  /// </summary>
  public BoxConverter() : base(category: "Rhino.B", family: "rhino")
  { }
}
