// Stands in for the host SDK's Rhino.Geometry.PointCloud: a list of points.
using System.Collections.Generic;

namespace Rhino.Geometry
{
  public partial class PointCloud : GeometryBase
  {
    /// <summary>
    /// Only locations are kept; the SDK's point cloud also carries per-point normals, colors and
    /// other values, which this stub has nowhere to store.
    /// </summary>
    readonly List<Point3d> m_points = new List<Point3d>();

    public PointCloud()
    {
    }

    public PointCloud(IEnumerable<Point3d> points)
    {
      m_points.AddRange(points);
    }

    public int Count { get { return m_points.Count; } }

    public override DocObjects.ObjectType ObjectType { get { return DocObjects.ObjectType.PointSet; } }

    public void Add(Point3d point)
    {
      m_points.Add(point);
    }

    public void AddRange(IEnumerable<Point3d> points)
    {
      m_points.AddRange(points);
    }

    /// <summary>Appends the other cloud's points.</summary>
    public void Merge(PointCloud other)
    {
      m_points.AddRange(other.m_points);
    }

    public Point3d[] GetPoints()
    {
      return m_points.ToArray();
    }

    public override GeometryBase Duplicate()
    {
      return new PointCloud(m_points);
    }

    public override bool Translate(Vector3d translation)
    {
      for (int i = 0; i < m_points.Count; i++)
        m_points[i] = m_points[i] + translation;
      return true;
    }

    public override BoundingBox GetBoundingBox(bool accurate)
    {
      return new BoundingBox(m_points);
    }
  }
}
