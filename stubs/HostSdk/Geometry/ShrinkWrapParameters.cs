// Stands in for the host SDK's Rhino.Geometry.ShrinkWrapParameters: the settings a shrink-wrap service reads.
namespace Rhino.Geometry
{
  public class ShrinkWrapParameters
  {
    /// <summary>Edge length of the result, also the voxel size.</summary>
    public double TargetEdgeLength { get; set; }
    public double Offset { get; set; }
    public int SmoothingIterations { get; set; }
    /// <summary>Percentage, 0 to 100.</summary>
    public int PolygonOptimization { get; set; }
    public bool FillHolesInInputObjects { get; set; }
    public bool InflateVerticesAndPoints { get; set; }
  }
}
