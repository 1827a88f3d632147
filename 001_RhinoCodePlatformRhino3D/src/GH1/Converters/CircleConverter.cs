using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Parameters.Hints;

using Rhino.Geometry;

namespace RhinoCodePlatform.Rhino3D.GH1.Converters;

/// <summary>
/// <see cref="Circle"/> hint and cast provider.
/// </summary>
public sealed class CircleConverter :
  BaseHintWrapper<GH_CircleHint, Param_Circle, Circle>
{
  /// <summary>
  /// With no id given, the converter identity comes from the hint's own id.
  /// </summary>
  public CircleConverter() : base(category: "Rhino.C", family: "rhino")
  { }
}
