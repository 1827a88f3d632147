/*
 * Casts script values to Rhino TextDot through Grasshopper's text dot type hint, under the
 * Annotations category.
 */
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Parameters.Hints;

using Rhino.Geometry;

namespace RhinoCodePlatform.Rhino3D.GH1.Converters;

/// <summary>
/// <see cref="TextDot"/> hint and cast provider.
/// </summary>
public sealed class TextDotConverter :
  BaseHintWrapper<GH_TextDotHint, Param_TextDot, TextDot>
{
  /// <summary>
  /// If the embedded icon fails to load, the text dot param's icon is used.
  /// </summary>
  public TextDotConverter() : base(
    category: "Annotations", family: "rhino",
    icon: "Param_TextDot_16x16")
  { }
}
