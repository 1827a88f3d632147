using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Parameters.Hints;

using Rhino.Geometry;

namespace RhinoCodePlatform.Rhino3D.GH1.Converters;

/// <summary>
/// <see cref="Curve"/> hint and cast provider.
/// </summary>
public sealed class CurveConverter :
  BaseHintWrapper<GH_CurveHint, Param_Curve, Curve>
{
  /// <summary>
  /// With no id given, the converter identity comes from the hint's own id.
  /// </summary>
  public CurveConverter() : base(category: "Rhino.C", family: "rhino")
  { }
}
