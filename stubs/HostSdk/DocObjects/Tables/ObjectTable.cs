// Stands in for the host SDK's Rhino.DocObjects.Tables.ObjectTable: the document's objects, kept in a list.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace Rhino.DocObjects.Tables
{
  public class ObjectTable : IEnumerable<RhinoObject>
  {
    readonly RhinoDoc m_doc;
    readonly List<RhinoObject> m_objects = new List<RhinoObject>();
    uint m_next_serial_number = 1;

    internal ObjectTable(RhinoDoc doc)
    {
      m_doc = doc;
    }

    public int Count { get { return m_objects.Count; } }

    Guid Add(GeometryBase geometry, ObjectAttributes attributes)
    {
      var attrs = attributes?.Duplicate() ?? new ObjectAttributes { LayerIndex = m_doc.Layers.CurrentLayerIndex };
      var obj = new RhinoObject(geometry, attrs, m_next_serial_number++);
      m_objects.Add(obj);
      return obj.Id;
    }

    public Guid AddMesh(Mesh mesh)
    {
      return AddMesh(mesh, null);
    }

    /// <summary>Adds a valid mesh; Guid.Empty when it is not valid.</summary>
    public Guid AddMesh(Mesh mesh, ObjectAttributes attributes)
    {
      if (mesh == null || !mesh.IsValid)
        return Guid.Empty;
      return Add(mesh, attributes);
    }

    public Guid AddPoint(Point3d point)
    {
      return Add(new Point(point), null);
    }

    public Guid AddPointCloud(PointCloud cloud)
    {
      if (cloud == null || cloud.Count == 0)
        return Guid.Empty;
      return Add(cloud, null);
    }

    public Guid AddLine(Point3d from, Point3d to)
    {
      return Add(new LineCurve(new Line(from, to)), null);
    }

    public Guid AddCircle(Circle circle)
    {
      return Add(new ArcCurve(circle), null);
    }

    public Guid AddCurve(Curve curve)
    {
      return curve == null ? Guid.Empty : Add(curve, null);
    }

    public RhinoObject FindId(Guid id)
    {
      return m_objects.FirstOrDefault(o => o.Id == id);
    }

    internal RhinoObject FindSerialNumber(uint serialNumber)
    {
      return m_objects.FirstOrDefault(o => o.RuntimeSerialNumber == serialNumber);
    }

    public bool Delete(RhinoObject obj)
    {
      // The object leaves the list for good here, while the host SDK's delete marks it deleted so
      // it can still be undeleted.
      return obj != null && m_objects.Remove(obj);
    }

    /// <summary>Deletes the objects with the ids; returns how many were deleted.</summary>
    public int Delete(IEnumerable<Guid> ids, bool quiet)
    {
      int deleted = 0;
      // The quiet flag is ignored here; the host SDK uses it to keep failed deletes from being
      // reported.
      foreach (Guid id in ids.ToList())
      {
        if (Delete(FindId(id)))
          deleted++;
      }
      return deleted;
    }

    /// <summary>Puts the mesh in place of the object's geometry, keeping its id and attributes.</summary>
    public bool Replace(Guid id, Mesh mesh)
    {
      RhinoObject obj = FindId(id);
      if (obj == null || mesh == null || !mesh.IsValid)
        return false;
      obj.Geometry = mesh;
      return true;
    }

    public bool Select(Guid id)
    {
      RhinoObject obj = FindId(id);
      return obj != null && obj.Select(true) == 1;
    }

    /// <summary>Unselects every object; returns how many were selected.</summary>
    public int UnselectAll(bool ignorePersistentSelections)
    {
      int count = 0;
      foreach (RhinoObject obj in m_objects.Where(o => o.Selected))
      {
        obj.Select(false);
        count++;
      }
      return count;
    }

    public bool Hide(Guid id, bool ignoreLayerMode)
    {
      RhinoObject obj = FindId(id);
      if (obj == null)
        return false;
      obj.Select(false);
      obj.AttributesInPlace.Visible = false;
      return true;
    }

    public bool Show(Guid id, bool ignoreLayerMode)
    {
      RhinoObject obj = FindId(id);
      if (obj == null)
        return false;
      obj.AttributesInPlace.Visible = true;
      return true;
    }

    public IEnumerator<RhinoObject> GetEnumerator() { return m_objects.GetEnumerator(); }
    IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
  }
}
