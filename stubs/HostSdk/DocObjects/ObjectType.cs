// Stands in for the host SDK's Rhino.DocObjects.ObjectType: flags naming kinds of geometry, used to filter picks.
using System;

namespace Rhino.DocObjects
{
  [Flags]
  public enum ObjectType : uint
  {
    None = 0,
    Point = 1,
    PointSet = 2,
    PointCloud = PointSet,
    Curve = 4,
    Surface = 8,
    Annotation = 0x200,
    TextDot = 0x2000,
    Hatch = 0x10000,
    Brep = 0x10,
    Mesh = 0x20,
    InstanceReference = 0x1000,
    SubD = 0x40000,
    Extrusion = 0x40000000
  }
}
