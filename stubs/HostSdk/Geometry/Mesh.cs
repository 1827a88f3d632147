// Stands in for the host SDK's Rhino.Geometry.Mesh: vertices and faces kept in lists.
using System.Collections.Generic;
using Rhino.Geometry.Collections;

namespace Rhino.Geometry
{
  public class Mesh
  {
    readonly MeshVertexList m_vertices = new MeshVertexList();
    readonly MeshFaceList m_faces = new MeshFaceList();

    public MeshVertexList Vertices { get { return m_vertices; } }
    public MeshFaceList Faces { get { return m_faces; } }
  }
}

namespace Rhino.Geometry.Collections
{
  public class MeshVertexList
  {
    readonly List<Point3d> m_points = new List<Point3d>();

    public int Count { get { return m_points.Count; } }

    /// <summary>Appends a vertex and returns its index.</summary>
    public int Add(double x, double y, double z)
    {
      m_points.Add(new Point3d(x, y, z));
      return m_points.Count - 1;
    }
  }

  public class MeshFaceList
  {
    readonly List<int[]> m_faces = new List<int[]>();

    public int Count { get { return m_faces.Count; } }

    /// <summary>Appends a triangle and returns its index.</summary>
    public int AddFace(int vertex1, int vertex2, int vertex3)
    {
      m_faces.Add(new int[] { vertex1, vertex2, vertex3 });
      return m_faces.Count - 1;
    }
  }
}
