// Stands in for the node editor's Grasshopper.Kernel.Data.GH_Path: the address of a branch in a data tree, such as {0;1}.
using System;
using System.Linq;

namespace Grasshopper.Kernel.Data
{
  public class GH_Path : IComparable<GH_Path>
  {
    readonly int[] m_indices;

    public GH_Path(params int[] indices)
    {
      m_indices = (int[])indices.Clone();
    }

    public int Length => m_indices.Length;

    /// <summary>A new path with one more index at the end.</summary>
    public GH_Path AppendElement(int element) => new GH_Path(m_indices.Concat(new[] { element }).ToArray());

    public override string ToString() => "{" + string.Join(";", m_indices) + "}";

    public override bool Equals(object obj) => obj is GH_Path other && m_indices.SequenceEqual(other.m_indices);

    public override int GetHashCode() => m_indices.Aggregate(17, (h, i) => h * 31 + i);

    /// <summary>Element by element, then the shorter path first.</summary>
    public int CompareTo(GH_Path other)
    {
      for (int i = 0; i < Math.Min(Length, other.Length); i++)
      {
        int rc = m_indices[i].CompareTo(other.m_indices[i]);
        if (rc != 0)
          return rc;
      }
      return Length.CompareTo(other.Length);
    }
  }
}
