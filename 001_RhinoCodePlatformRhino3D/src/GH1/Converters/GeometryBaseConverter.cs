/*
 * Casts script values to Rhino GeometryBase through Grasshopper's geometry type hint, under the
 * Rhino.D category.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Parameters.Hints;

using Rhino.Geometry;

namespace RhinoCodePlatform.Rhino3D.GH1.Converters;

/// <summary>
/// <see cref="GeometryBase"/> hint and cast provider.
/// </summary>
public sealed class GeometryBaseConverter :
  BaseHintWrapper<GH_GeometryBaseHint, Param_Geometry, GeometryBase>
{
  /// <summary>
  /// With no icon name, Param_Geometry's own icon is shown.
  /// </summary>
  public GeometryBaseConverter() : base(category: "Rhino.D", family: "rhino")
  { }
}
