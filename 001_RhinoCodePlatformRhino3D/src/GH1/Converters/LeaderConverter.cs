/*
 * Casts script values to Rhino Leader through Grasshopper's leader type hint, under the
 * Annotations category.
 */
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Parameters.Hints;

using Rhino.Geometry;

namespace RhinoCodePlatform.Rhino3D.GH1.Converters;

/// <summary>
/// <see cref="Leader"/> hint and cast provider.
/// </summary>
public sealed class LeaderConverter :
  BaseHintWrapper<GH_LeaderHint, Param_Leader, Leader>
{
  /// <summary>
  /// If the embedded icon fails to load, the leader param's icon is used.
  /// </summary>
  public LeaderConverter() : base(
    category: "Annotations", family: "rhino",
    icon: "Param_Leader_16x16")
  { }
}
