/*
 * Defines an int-backed enum of four boundary constraint levels, valued zero through three.
 */
namespace Rhino.ApplicationSettings
{
  public enum SoftTransformBoundaryConstraint : int
  {
    None = 0,
    G0 = 1,
    G1 = 2,
    G2 = 3
  }
}
