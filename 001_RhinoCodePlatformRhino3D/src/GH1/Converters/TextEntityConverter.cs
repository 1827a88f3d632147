/*
 * Casts script values to Rhino TextEntity through Grasshopper's text entity type hint, under the
 * Annotations category.
 */
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Parameters.Hints;

using Rhino.Geometry;

namespace RhinoCodePlatform.Rhino3D.GH1.Converters;

/// <summary>
/// <see cref="TextEntity"/> hint and cast provider.
/// </summary>
public sealed class TextEntityConverter :
  BaseHintWrapper<GH_TextEntityHint, Param_TextEntity, TextEntity>
{
  /// <summary>
  /// If the embedded icon fails to load, the text entity param's icon is shown instead.
  /// </summary>
  public TextEntityConverter() : base(
    category: "Annotations", family: "rhino",
    icon: "Param_TextEntity_16x16")
  { }
}
