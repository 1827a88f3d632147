using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;

using Rhino.Geometry;

namespace RhinoCodePlatform.Rhino3D.Languages.GH1.Legacy;

/// <summary>
/// The document a legacy script sees while its component runs: geometry the script adds to it is
/// kept here, not in the CAD document, and read back as the component's output.
/// </summary>
public sealed class ProxyDocument
{
  public ProxyDocument(IGH_Component component)
  {
    Component = component;
    Objects = new ProxyObjectTable();
  }

  public IGH_Component Component { get; }

  public ProxyObjectTable Objects { get; }
}

/// <summary>
/// The objects of a <see cref="ProxyDocument"/>, each under a new id.
/// </summary>
public sealed class ProxyObjectTable
{
  readonly Dictionary<Guid, ProxyRhinoObject> _objects = new Dictionary<Guid, ProxyRhinoObject>();

  public IEnumerable<object> Geometries => _objects.Values.Select(o => o.GhGeometry);

  public Guid AddPoint(Point3d point) => __InternalAdd(new Point(point));

  public Guid __InternalAdd(GeometryBase geometry)
  {
    var id = Guid.NewGuid();
    _objects.Add(id, new ProxyRhinoObject(id, geometry));
    return id;
  }

  /// <summary>
  /// An id the table does not hold finds an object with no geometry.
  /// </summary>
  public ProxyRhinoObject Find(Guid id) => _objects.TryGetValue(id, out var obj) ? obj : new ProxyRhinoObject(id, null);

  public void Clear() => _objects.Clear();
}

/// <summary>
/// One object of a <see cref="ProxyObjectTable"/>.
/// </summary>
public sealed class ProxyRhinoObject
{
  public ProxyRhinoObject(Guid id, GeometryBase geometry)
  {
    Id = id;
    GhGeometry = geometry;
  }

  public Guid Id { get; }

  public GeometryBase GhGeometry { get; }
}
