// Stands in for the host SDK's Rhino.DocObjects.ObjectAttributes: an object's layer, visibility and groups.
using System;
using System.Collections.Generic;

namespace Rhino.DocObjects
{
  public class ObjectAttributes : IDisposable
  {
    readonly List<int> m_groups = new List<int>();

    public int LayerIndex { get; set; }

    public bool Visible { get; set; } = true;

    public void RemoveFromAllGroups()
    {
      m_groups.Clear();
    }

    public ObjectAttributes Duplicate()
    {
      var copy = new ObjectAttributes { LayerIndex = LayerIndex, Visible = Visible };
      copy.m_groups.AddRange(m_groups);
      return copy;
    }

    public void Dispose()
    {
    }
  }
}
