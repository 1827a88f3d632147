using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Parameters.Hints;

using Rhino.Geometry;

namespace RhinoCodePlatform.Rhino3D.GH1.Converters;

/// <summary>
/// <see cref="Interval"/> hint and cast provider.
/// </summary>
public sealed class IntervalConverter :
  BaseHintWrapper<GH_IntervalHint, Param_Interval, Interval>
{
  /// <summary>
  /// With no id given, the converter identity comes from the hint's own id and name.
  /// </summary>
  public IntervalConverter() : base(category: "Rhino.A", family: "rhino")
  { }
}
