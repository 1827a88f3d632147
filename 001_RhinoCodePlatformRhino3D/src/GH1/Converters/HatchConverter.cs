/*
 * Casts script values to Rhino Hatch through Grasshopper's hatch type hint, under the Annotations
 * category.
 */
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Parameters.Hints;

using Rhino.Geometry;

namespace RhinoCodePlatform.Rhino3D.GH1.Converters;

/// <summary>
/// <see cref="Hatch"/> hint and cast provider.
/// </summary>
public sealed class HatchConverter :
  BaseHintWrapper<GH_HatchHint, Param_Hatch, Hatch>
{
  /// <summary>
  /// If the embedded icon fails to load, the hatch param's icon is used.
  /// </summary>
  public HatchConverter() : base(
    category: "Annotations", family: "rhino",
    icon: "Param_HatchPattern_16x16")
  { }
}
