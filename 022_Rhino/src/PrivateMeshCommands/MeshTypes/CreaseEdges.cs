/*
 * Names the options for treating naked and unwelded mesh edges. Each option carries a HelpInfo
 * string that describes how it moves or creases those vertices.
 */
namespace Rhino.PrivateMeshCommands.MeshTypes
{
  public enum CreaseEdges
  {
    [HelpInfo("Naked edges will not move or be modified")]
    NakedFixed,
    [HelpInfo("The naked edge will tend toward a spline")]
    NakedSmooth,
    [HelpInfo("Corners (2-sided vertices) will be fixed, while other naked vertices will tend toward a spline")]
    CornerFixedOtherCreased,
    [HelpInfo("Unwelded vertices become creases, and welded are smooth")]
    Auto,
  }
}
