// Stands in for the host SDK's Rhino.Geometry.Mesh operations: validity, topology (closed, orientation, holes), clean-up and moving.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry.Collections;

namespace Rhino.Geometry
{
  public partial class Mesh
  {
    MeshVertexNormalList m_normals;

    /// <summary>Vertex normals, filled by ComputeNormals.</summary>
    public MeshVertexNormalList Normals { get { return m_normals ?? (m_normals = new MeshVertexNormalList(this)); } }

    public override DocObjects.ObjectType ObjectType { get { return DocObjects.ObjectType.Mesh; } }

    public bool IsValid { get { return IsValidWithLog(out string log); } }

    /// <summary>Valid: some vertices, all finite, and faces whose corners are existing, distinct vertices.</summary>
    public bool IsValidWithLog(out string log)
    {
      log = string.Empty;
      if (Vertices.Count == 0 || Faces.Count == 0)
      {
        log = "Mesh has no vertices or no faces.";
        return false;
      }
      for (int i = 0; i < Vertices.Count; i++)
      {
        if (!Vertices[i].IsValid)
        {
          log = $"Vertex {i} is not a valid point.";
          return false;
        }
      }
      for (int i = 0; i < Faces.Count; i++)
      {
        if (!Faces.IsUsable(Faces[i], Vertices.Count))
        {
          log = $"Face {i} has an invalid or repeated vertex index.";
          return false;
        }
      }
      return true;
    }

    // Each face's directed edges, a triangle giving three and a quad four.
    internal static IEnumerable<(int from, int to)> Edges(MeshFace face)
    {
      int n = face.IsQuad ? 4 : 3;
      for (int i = 0; i < n; i++)
        yield return (face[i], face[(i + 1) % n]);
    }

    static long EdgeKey(int a, int b)
    {
      return ((long)Math.Min(a, b) << 32) | (uint)Math.Max(a, b);
    }

    Dictionary<long, int> EdgeUse()
    {
      var use = new Dictionary<long, int>();
      foreach (MeshFace face in Faces)
      {
        foreach (var (from, to) in Edges(face))
        {
          long key = EdgeKey(from, to);
          use[key] = use.TryGetValue(key, out int n) ? n + 1 : 1;
        }
      }
      return use;
    }

    /// <summary>True when every edge is shared by exactly two faces.</summary>
    public bool IsClosed
    {
      get { return Faces.Count > 0 && EdgeUse().Values.All(n => n == 2); }
    }

    /// <summary>1 when a closed mesh's normals point out, -1 when they point in, 0 for an open mesh.</summary>
    public int SolidOrientation()
    {
      if (!IsClosed)
        return 0;
      double volume = 0.0;
      foreach (MeshFace face in Faces)
      {
        volume += SignedVolume(face.A, face.B, face.C);
        if (face.IsQuad)
          volume += SignedVolume(face.A, face.C, face.D);
      }
      return volume > 0.0 ? 1 : volume < 0.0 ? -1 : 0;
    }

    double SignedVolume(int a, int b, int c)
    {
      Point3d p = Vertices[a], q = Vertices[b], r = Vertices[c];
      return (p.X * (q.Y * r.Z - q.Z * r.Y) - p.Y * (q.X * r.Z - q.Z * r.X) + p.Z * (q.X * r.Y - q.Y * r.X)) / 6.0;
    }

    /// <summary>Reverses the vertex normals and, when asked, the order of every face's corners.</summary>
    public void Flip(bool vertexNormals, bool faceNormals, bool faceOrientation)
    {
      if (vertexNormals && m_normals != null)
        m_normals.Reverse();
      if (faceOrientation)
        Faces.ReverseOrientation();
    }

    /// <summary>Closes each loop of naked edges with a fan of triangles; false when there was no hole.</summary>
    public bool FillHoles()
    {
      var use = EdgeUse();
      // A hole runs against the faces around it: a naked face edge u->v is the hole's edge v->u.
      var next = new Dictionary<int, int>();
      foreach (MeshFace face in Faces)
      {
        foreach (var (from, to) in Edges(face))
        {
          if (use[EdgeKey(from, to)] == 1 && !next.ContainsKey(to))
            next[to] = from;
        }
      }
      bool filled = false;
      while (next.Count > 0)
      {
        int start = next.Keys.First();
        var loop = new List<int> { start };
        int current = start;
        while (next.TryGetValue(current, out int following))
        {
          next.Remove(current);
          if (following == start)
            break;
          loop.Add(following);
          current = following;
        }
        for (int i = 1; i + 1 < loop.Count; i++)
          Faces.AddFace(loop[0], loop[i], loop[i + 1]);
        filled |= loop.Count >= 3;
      }
      return filled;
    }

    /// <summary>Welds vertices on naked edges that lie within the distance of each other.</summary>
    public bool HealNakedEdges(double distance)
    {
      var use = EdgeUse();
      var naked = new SortedSet<int>();
      foreach (MeshFace face in Faces)
      {
        foreach (var (from, to) in Edges(face))
        {
          if (use[EdgeKey(from, to)] == 1)
          {
            naked.Add(from);
            naked.Add(to);
          }
        }
      }
      var list = naked.ToList();
      var map = Enumerable.Range(0, Vertices.Count).ToArray();
      bool healed = false;
      for (int i = 0; i < list.Count; i++)
      {
        if (map[list[i]] != list[i])
          continue;
        for (int j = i + 1; j < list.Count; j++)
        {
          if (map[list[j]] == list[j] && (Vertices[list[j]] - Vertices[list[i]]).Length <= distance)
          {
            map[list[j]] = list[i];
            healed = true;
          }
        }
      }
      if (!healed)
        return false;
      Faces.Remap(map);
      Faces.CullDegenerateFaces();
      Vertices.CullUnused();
      return true;
    }

    /// <summary>Adds the other mesh's vertices and faces to this one.</summary>
    public void Append(Mesh other)
    {
      int offset = Vertices.Count;
      Vertices.AddVertices(other.Vertices);
      foreach (MeshFace face in other.Faces)
        Faces.AddFace(face.A + offset, face.B + offset, face.C + offset, face.D + offset);
      m_normals = null;
    }

    public override GeometryBase Duplicate()
    {
      var copy = new Mesh();
      copy.Append(this);
      return copy;
    }

    public void RebuildNormals()
    {
      Normals.ComputeNormals();
    }

    public override bool Translate(Vector3d translation)
    {
      Vertices.Move(translation);
      return true;
    }

    public override BoundingBox GetBoundingBox(bool accurate)
    {
      return new BoundingBox(Vertices);
    }

    /// <summary>The stand-in's breps hold no surfaces to mesh, so no mesh comes back.</summary>
    public static Mesh[] CreateFromBrep(Brep brep, MeshingParameters meshingParameters)
    {
      return new Mesh[0];
    }

    /// <summary>The stand-in's SubDs hold no control net to mesh, so no mesh comes back.</summary>
    public static Mesh CreateFromSubD(SubD subd, int displayDensity)
    {
      return null;
    }
  }
}

namespace Rhino.Geometry.Collections
{
  public partial class MeshVertexList
  {
    /// <summary>x, y, z of each vertex.</summary>
    public float[] ToFloatArray()
    {
      var xyz = new float[m_points.Count * 3];
      for (int i = 0; i < m_points.Count; i++)
      {
        xyz[3 * i] = (float)m_points[i].X;
        xyz[3 * i + 1] = (float)m_points[i].Y;
        xyz[3 * i + 2] = (float)m_points[i].Z;
      }
      return xyz;
    }

    internal void Move(Vector3d translation)
    {
      for (int i = 0; i < m_points.Count; i++)
        m_points[i] = m_points[i] + translation;
    }

    /// <summary>Merges vertices at the same location into one; false when none did.</summary>
    public bool CombineIdentical(bool ignoreNormals, bool ignoreAdditional)
    {
      var first = new Dictionary<Point3d, int>();
      var map = new int[m_points.Count];
      var kept = new List<Point3d>();
      for (int i = 0; i < m_points.Count; i++)
      {
        if (!first.TryGetValue(m_points[i], out int index))
        {
          index = kept.Count;
          first[m_points[i]] = index;
          kept.Add(m_points[i]);
        }
        map[i] = index;
      }
      if (kept.Count == m_points.Count)
        return false;
      m_points.Clear();
      m_points.AddRange(kept);
      m_faces?.Remap(map);
      return true;
    }

    // The mesh's faces, remapped when vertices merge or go.
    internal MeshFaceList m_faces;

    /// <summary>Removes vertices no face uses; returns how many went.</summary>
    public int CullUnused()
    {
      var used = new bool[m_points.Count];
      if (m_faces != null)
      {
        foreach (MeshFace face in m_faces)
        {
          foreach (int v in new[] { face.A, face.B, face.C, face.D })
          {
            if (v >= 0 && v < used.Length)
              used[v] = true;
          }
        }
      }
      var map = new int[m_points.Count];
      var kept = new List<Point3d>();
      for (int i = 0; i < m_points.Count; i++)
      {
        map[i] = used[i] ? kept.Count : -1;
        if (used[i])
          kept.Add(m_points[i]);
      }
      int removed = m_points.Count - kept.Count;
      m_points.Clear();
      m_points.AddRange(kept);
      if (removed > 0)
        m_faces?.Remap(map);
      return removed;
    }
  }

  public partial class MeshFaceList
  {
    // Usable: every corner an existing vertex and no corner repeated (a triangle repeats C as D).
    internal bool IsUsable(MeshFace face, int vertexCount)
    {
      int n = face.IsQuad ? 4 : 3;
      var corners = new HashSet<int>();
      for (int i = 0; i < n; i++)
      {
        if (face[i] < 0 || face[i] >= vertexCount || !corners.Add(face[i]))
          return false;
      }
      return true;
    }

    internal void Remap(int[] map)
    {
      for (int i = 0; i < m_faces.Count; i++)
      {
        MeshFace f = m_faces[i];
        m_faces[i] = new MeshFace(map[f.A], map[f.B], map[f.C], map[f.D]);
      }
    }

    internal void ReverseOrientation()
    {
      for (int i = 0; i < m_faces.Count; i++)
      {
        MeshFace f = m_faces[i];
        m_faces[i] = f.IsQuad ? new MeshFace(f.A, f.D, f.C, f.B) : new MeshFace(f.A, f.C, f.B);
      }
    }

    /// <summary>Four indices a face (A, B, C, D; a triangle repeats C), or three a triangle with quads split.</summary>
    public int[] ToIntArray(bool asTriangles)
    {
      var indices = new List<int>();
      foreach (MeshFace f in m_faces)
      {
        if (!asTriangles)
          indices.AddRange(new[] { f.A, f.B, f.C, f.D });
        else
        {
          indices.AddRange(new[] { f.A, f.B, f.C });
          if (f.IsQuad)
            indices.AddRange(new[] { f.A, f.C, f.D });
        }
      }
      return indices.ToArray();
    }

    /// <summary>Removes faces with a repeated or missing corner; returns how many went.</summary>
    public int CullDegenerateFaces()
    {
      return m_faces.RemoveAll(f => !IsUsable(f, m_vertices.Count));
    }

    /// <summary>Removes faces whose area is zero; returns how many went.</summary>
    public int RemoveZeroAreaFaces(ref int fixedFaceCount)
    {
      fixedFaceCount = 0;
      return m_faces.RemoveAll(f =>
      {
        double area = Vector3d.CrossProduct(m_vertices[f.B] - m_vertices[f.A], m_vertices[f.C] - m_vertices[f.A]).Length;
        if (f.IsQuad)
          area += Vector3d.CrossProduct(m_vertices[f.C] - m_vertices[f.A], m_vertices[f.D] - m_vertices[f.A]).Length;
        return area <= 0.0;
      });
    }

    /// <summary>Splits each quad along A-C into two triangles; false when there was no quad.</summary>
    public bool ConvertQuadsToTriangles()
    {
      var faces = new List<MeshFace>();
      foreach (MeshFace f in m_faces)
      {
        faces.Add(new MeshFace(f.A, f.B, f.C));
        if (f.IsQuad)
          faces.Add(new MeshFace(f.A, f.C, f.D));
      }
      bool changed = faces.Count != m_faces.Count;
      m_faces.Clear();
      m_faces.AddRange(faces);
      return changed;
    }
  }

  /// <summary>A unit normal a vertex, the area-weighted average of the faces around it.</summary>
  public class MeshVertexNormalList
  {
    readonly Mesh m_mesh;
    readonly List<Vector3d> m_normals = new List<Vector3d>();

    internal MeshVertexNormalList(Mesh mesh)
    {
      m_mesh = mesh;
    }

    public bool ComputeNormals()
    {
      var sums = new Vector3d[m_mesh.Vertices.Count];
      foreach (MeshFace f in m_mesh.Faces)
      {
        Point3d a = m_mesh.Vertices[f.A];
        Vector3d n = Vector3d.CrossProduct(m_mesh.Vertices[f.B] - a, m_mesh.Vertices[f.C] - a);
        if (f.IsQuad)
          n = n + Vector3d.CrossProduct(m_mesh.Vertices[f.C] - a, m_mesh.Vertices[f.D] - a);
        foreach (int v in f.IsQuad ? new[] { f.A, f.B, f.C, f.D } : new[] { f.A, f.B, f.C })
          sums[v] = sums[v] + n;
      }
      m_normals.Clear();
      foreach (Vector3d sum in sums)
      {
        Vector3d n = sum;
        n.Unitize();
        m_normals.Add(n);
      }
      return true;
    }

    internal void Reverse()
    {
      for (int i = 0; i < m_normals.Count; i++)
        m_normals[i] = -1.0 * m_normals[i];
    }
  }
}
