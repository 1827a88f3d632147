// Stands in for the node editor's Grasshopper.DataTree<T>: a tree of plain values under branch paths, as scripts receive and return them.
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel.Data;

namespace Grasshopper
{
  public class DataTree<T> : IGH_DataTree
  {
    readonly SortedDictionary<GH_Path, List<T>> m_data = new SortedDictionary<GH_Path, List<T>>();

    public IList<GH_Path> Paths => m_data.Keys.ToList();

    public int BranchCount => m_data.Count;

    public int DataCount => m_data.Values.Sum(b => b.Count);

    public List<T> Branch(GH_Path path) => m_data.TryGetValue(path, out var branch) ? branch : null;

    public GH_Path Path(int index) => m_data.Keys.ElementAt(index);

    public List<T> Branch(int index) => m_data.Values.ElementAt(index);

    public List<T> EnsurePath(GH_Path path)
    {
      if (!m_data.TryGetValue(path, out var branch))
        m_data.Add(path, branch = new List<T>());
      return branch;
    }

    public void AddRange(IEnumerable<T> data, GH_Path path) => EnsurePath(path).AddRange(data);

    public void Add(T data, GH_Path path) => EnsurePath(path).Add(data);

    System.Collections.IList IGH_DataTree.Branch(GH_Path path) => Branch(path);

    public override string ToString() => $"Tree (Branches: {BranchCount}, Items: {DataCount})";
  }
}
