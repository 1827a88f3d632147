// Stands in for the host SDK's Rhino.DocObjects.ObjRef: a reference to a picked document object and its geometry.
using Rhino.Geometry;

namespace Rhino.DocObjects
{
  public class ObjRef
  {
    readonly RhinoObject m_object;

    public ObjRef(RhinoObject rhinoObject)
    {
      m_object = rhinoObject;
    }

    public RhinoObject Object()
    {
      return m_object;
    }

    public GeometryBase Geometry()
    {
      return m_object?.Geometry;
    }

    public Mesh Mesh()
    {
      return Geometry() as Mesh;
    }

    public Point Point()
    {
      return Geometry() as Point;
    }

    public PointCloud PointCloud()
    {
      return Geometry() as PointCloud;
    }
  }
}
