// Stands in for the host SDK's Rhino.Geometry.GeometryBase: the object type, copying, moving and bounding box each geometry type gives.
namespace Rhino.Geometry
{
  public abstract partial class GeometryBase
  {
    public virtual DocObjects.ObjectType ObjectType { get { return DocObjects.ObjectType.None; } }

    /// <summary>A copy of the geometry; a type that holds nothing gives a new empty one.</summary>
    public virtual GeometryBase Duplicate()
    {
      return (GeometryBase)System.Activator.CreateInstance(GetType());
    }

    /// <summary>Moves the geometry; false for a type that can't be moved.</summary>
    public virtual bool Translate(Vector3d translation)
    {
      return false;
    }

    /// <summary>The box around the geometry in world coordinates.</summary>
    public virtual BoundingBox GetBoundingBox(bool accurate)
    {
      return BoundingBox.Empty;
    }

    /// <summary>The box around the geometry in the plane's coordinates.</summary>
    public BoundingBox GetBoundingBox(Plane plane)
    {
      BoundingBox world = GetBoundingBox(true);
      if (!world.IsValid)
        return BoundingBox.Empty;
      var corners = new Point3d[8];
      for (int i = 0; i < 8; i++)
      {
        var corner = new Point3d((i & 1) == 0 ? world.Min.X : world.Max.X, (i & 2) == 0 ? world.Min.Y : world.Max.Y, (i & 4) == 0 ? world.Min.Z : world.Max.Z);
        Vector3d d = corner - plane.Origin;
        corners[i] = new Point3d(d * plane.XAxis, d * plane.YAxis, d * plane.ZAxis);
      }
      return new BoundingBox(corners);
    }
  }
}
