// Stands in for the host SDK's Rhino.Geometry.Mesh compaction and partition count.
namespace Rhino.Geometry
{
  public partial class Mesh
  {
    /// <summary>Drops faces with a repeated or missing corner and vertices no face uses; normals follow the kept vertices.</summary>
    public bool Compact()
    {
      Faces.CullDegenerateFaces();
      if (Vertices.CullUnused() > 0 && m_normals != null)
        m_normals.ComputeNormals();
      return true;
    }

    /// <summary>No partitions are made here, so a mesh with vertices is one partition.</summary>
    public int PartitionCount { get { return Vertices.Count > 0 ? 1 : 0; } }
  }
}
