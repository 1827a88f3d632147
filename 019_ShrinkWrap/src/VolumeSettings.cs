namespace ShrinkWrap
{
  /// <summary>
  /// Settings to turn a mesh or points into a volume and the volume back into a mesh.
  /// </summary>
  public class VolumeSettings
  {
    /// <summary>
    /// Size of one voxel in model units.
    /// </summary>
    public double VoxelSize { get; set; } = 1.0;

    /// <summary>
    /// Half width of the band around the surface, in voxels, used inside and outside.
    /// </summary>
    public double Bandwidth { get; set; } = 3.0;

    /// <summary>
    /// The distance from the surface at which the mesh is taken.
    /// </summary>
    public double IsoValue { get; set; } = 0.0;

    /// <summary>
    /// 0 gives a uniform mesh; up to 1 merges more polygons where the surface is flat.
    /// </summary>
    public double Adaptivity { get; set; } = 0.0;
  }
}
