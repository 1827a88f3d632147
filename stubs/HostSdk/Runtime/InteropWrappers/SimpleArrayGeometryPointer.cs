// Stands in for the host SDK's Rhino.Runtime.InteropWrappers.SimpleArrayGeometryPointer: the native pointers of a list of geometry.
using System;
using System.Collections.Generic;
using Rhino.Geometry;

namespace Rhino.Runtime.InteropWrappers
{
  public class SimpleArrayGeometryPointer : IDisposable
  {
    readonly List<IntPtr> m_pointers = new List<IntPtr>();

    public SimpleArrayGeometryPointer(IEnumerable<GeometryBase> geometry)
    {
      foreach (GeometryBase item in geometry)
        m_pointers.Add(item.ConstPointer());
    }

    /// <summary>The native array the pointers would be copied into; there is no native core here.</summary>
    public IntPtr ConstPointer()
    {
      return IntPtr.Zero;
    }

    public void Dispose()
    {
    }
  }
}
