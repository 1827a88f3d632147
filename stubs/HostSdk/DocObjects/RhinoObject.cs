// Stands in for the host SDK's Rhino.DocObjects.RhinoObject: a piece of geometry in the document with its id, attributes and selection.
using System;
using Rhino.Geometry;

namespace Rhino.DocObjects
{
  public class RhinoObject
  {
    ObjectAttributes m_attributes;

    internal RhinoObject(GeometryBase geometry, ObjectAttributes attributes, uint serialNumber)
    {
      Geometry = geometry;
      m_attributes = attributes;
      RuntimeSerialNumber = serialNumber;
    }

    public Guid Id { get; internal set; } = Guid.NewGuid();

    public uint RuntimeSerialNumber { get; }

    public GeometryBase Geometry { get; internal set; }

    public ObjectType ObjectType { get { return Geometry.ObjectType; } }

    /// <summary>A copy of the object's attributes; changing it leaves the object as it is.</summary>
    public ObjectAttributes Attributes
    {
      get { return m_attributes.Duplicate(); }
      set { m_attributes = value.Duplicate(); }
    }

    internal ObjectAttributes AttributesInPlace { get { return m_attributes; } }

    internal bool Selected { get; set; }

    /// <summary>Selects or unselects the object; returns 1 when it is selected afterwards, else 0.</summary>
    public int Select(bool on)
    {
      Selected = on && m_attributes.Visible;
      return Selected ? 1 : 0;
    }
  }
}
