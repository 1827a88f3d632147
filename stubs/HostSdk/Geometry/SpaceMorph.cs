// Stands in for the host SDK's Rhino.Geometry.SpaceMorph: a deformation of space given point by point.
namespace Rhino.Geometry
{
  public abstract class SpaceMorph
  {
    /// <summary>Where the morph takes a point.</summary>
    public abstract Point3d MorphPoint(Point3d point);
  }
}
