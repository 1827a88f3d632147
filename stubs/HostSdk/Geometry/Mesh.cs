// Stands in for the host SDK's Rhino.Geometry.Mesh: vertices and faces kept in lists.
using System;
using System.Collections;
using System.Collections.Generic;
using Rhino.Geometry.Collections;

namespace Rhino.Geometry
{
  public partial class Mesh : GeometryBase
  {
    readonly MeshVertexList m_vertices = new MeshVertexList();
    readonly MeshFaceList m_faces;

    public Mesh()
    {
      m_faces = new MeshFaceList(m_vertices);
      m_vertices.m_faces = m_faces;
    }

    /// <summary>A mesh over a native mesh pointer; the native core is not here, so it starts empty.</summary>
    internal Mesh(IntPtr nativePointer, object parent)
      : this()
    {
      m_ptr = nativePointer;
    }

    public MeshVertexList Vertices { get { return m_vertices; } }
    public MeshFaceList Faces { get { return m_faces; } }
  }
}

namespace Rhino.Geometry.Collections
{
  public partial class MeshVertexList : IEnumerable<Point3d>
  {
    readonly List<Point3d> m_points = new List<Point3d>();

    public int Count { get { return m_points.Count; } }

    public Point3d this[int index] { get { return m_points[index]; } }

    public int Add(Point3d vertex)
    {
      m_points.Add(vertex);
      return m_points.Count - 1;
    }

    public void AddVertices(IEnumerable<Point3d> vertices)
    {
      m_points.AddRange(vertices);
    }

    public Point3d[] ToPoint3dArray()
    {
      return m_points.ToArray();
    }

    public IEnumerator<Point3d> GetEnumerator() { return m_points.GetEnumerator(); }
    IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

    /// <summary>Appends a vertex and returns its index.</summary>
    public int Add(double x, double y, double z)
    {
      m_points.Add(new Point3d(x, y, z));
      return m_points.Count - 1;
    }
  }

  public partial class MeshFaceList : IEnumerable<MeshFace>
  {
    readonly List<MeshFace> m_faces = new List<MeshFace>();
    readonly MeshVertexList m_vertices;

    internal MeshFaceList(MeshVertexList vertices)
    {
      m_vertices = vertices;
    }

    public int Count { get { return m_faces.Count; } }

    public int TriangleCount { get { return m_faces.FindAll(f => f.IsTriangle).Count; } }

    public MeshFace this[int index] { get { return m_faces[index]; } }

    /// <summary>Appends a quad and returns its index.</summary>
    public int AddFace(int vertex1, int vertex2, int vertex3, int vertex4)
    {
      m_faces.Add(new MeshFace(vertex1, vertex2, vertex3, vertex4));
      return m_faces.Count - 1;
    }

    public void AddFaces(IEnumerable<MeshFace> faces)
    {
      m_faces.AddRange(faces);
    }

    /// <summary>Removes the faces at the given indices; returns how many were removed.</summary>
    public int DeleteFaces(IEnumerable<int> faceIndexes)
    {
      var indexes = new SortedSet<int>(faceIndexes);
      int removed = 0;
      foreach (int index in indexes.Reverse())
      {
        if (index < 0 || index >= m_faces.Count)
          continue;
        m_faces.RemoveAt(index);
        removed++;
      }
      return removed;
    }

    /// <summary>The average of the face's corners.</summary>
    public Point3d GetFaceCenter(int faceIndex)
    {
      MeshFace face = m_faces[faceIndex];
      int corners = face.IsQuad ? 4 : 3;
      Point3d sum = new Point3d();
      for (int i = 0; i < corners; i++)
        sum += m_vertices[face[i]];
      return sum * (1.0 / corners);
    }

    public IEnumerator<MeshFace> GetEnumerator() { return m_faces.GetEnumerator(); }
    IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

    /// <summary>Appends a triangle and returns its index.</summary>
    public int AddFace(int vertex1, int vertex2, int vertex3)
    {
      m_faces.Add(new MeshFace(vertex1, vertex2, vertex3));
      return m_faces.Count - 1;
    }
  }
}
