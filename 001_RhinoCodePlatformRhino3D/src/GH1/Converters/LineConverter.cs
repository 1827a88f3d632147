using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Parameters.Hints;

using Rhino.Geometry;

namespace RhinoCodePlatform.Rhino3D.GH1.Converters;

/// <summary>
/// <see cref="Line"/> hint and cast provider.
/// </summary>
public sealed class LineConverter :
  BaseHintWrapper<GH_LineHint, Param_Line, Line>
{
  /// <summary>
  /// With no id given, the converter identity comes from the hint's own id.
  /// </summary>
  public LineConverter() : base(category: "Rhino.C", family: "rhino")
  { }
}
