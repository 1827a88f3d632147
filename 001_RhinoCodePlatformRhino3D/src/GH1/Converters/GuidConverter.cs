using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Parameters.Hints;

namespace RhinoCodePlatform.Rhino3D.GH1.Converters;

/// <summary>
/// <see cref="Guid"/> hint and cast provider.
/// </summary>
public sealed class GuidConverter :
  BaseHintWrapper<GH_GuidHint, Param_Guid, Guid>
{
  /// <summary>
  /// With no id given, the identity comes from the hint's own id.
  /// </summary>
  public GuidConverter() : base(category: "Rhino.B", family: "rhino")
  { }
}
