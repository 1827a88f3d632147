using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Parameters.Hints;

using Rhino.Geometry;

namespace RhinoCodePlatform.Rhino3D.GH1.Converters;

/// <summary>
/// <see cref="Arc"/> hint and cast provider.
/// </summary>
public sealed class ArcConverter :
  BaseHintWrapper<GH_ArcHint, Param_Arc, Arc>
{
  /// <summary>
  /// With no id given, the converter identity comes from the hint's own id.
  /// </summary>
  public ArcConverter() : base(category: "Rhino.C", family: "rhino")
  { }
}
