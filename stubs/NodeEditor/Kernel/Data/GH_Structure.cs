// Stands in for the node editor's Grasshopper.Kernel.Data.GH_Structure<T> and IGH_Structure: a tree of goo branches kept in path order.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Data
{
  public interface IGH_Structure
  {
    IList<GH_Path> Paths { get; }
    int PathCount { get; }
    int DataCount { get; }
    IList get_Branch(GH_Path path);
    GH_Path get_Path(int index);
    IList get_Branch(int index);
    void Clear();
  }

  public partial class GH_Structure<T> : IGH_Structure where T : IGH_Goo
  {
    readonly SortedDictionary<GH_Path, List<T>> m_data = new SortedDictionary<GH_Path, List<T>>();

    public IList<GH_Path> Paths => m_data.Keys.ToList();

    public int PathCount => m_data.Count;

    public int DataCount => m_data.Values.Sum(b => b.Count);

    public IList<List<T>> Branches => m_data.Values.ToList();

    public GH_Path get_Path(int index) => m_data.Keys.ElementAt(index);

    IList IGH_Structure.get_Branch(GH_Path path) => get_Branch(path);

    public List<T> get_Branch(GH_Path path) => m_data.TryGetValue(path, out var branch) ? branch : null;

    public List<T> get_DataList(int index) => m_data.Values.ElementAt(index);

    public List<T> get_DataList(GH_Path path) => get_Branch(path);

    IList IGH_Structure.get_Branch(int index) => get_DataList(index);

    public List<T> EnsurePath(GH_Path path)
    {
      if (!m_data.TryGetValue(path, out var branch))
        m_data.Add(path, branch = new List<T>());
      return branch;
    }

    public void AppendRange(IEnumerable<T> data, GH_Path path) => EnsurePath(path).AddRange(data);

    public void Clear() => m_data.Clear();

    /// <summary>Every item, branch by branch; nulls left out when asked.</summary>
    public IEnumerable<IGH_Goo> AllData(bool skipNulls) => m_data.Values.SelectMany(b => b).Where(g => !skipNulls || g != null).Cast<IGH_Goo>();

    /// <summary>Puts an item at an index of a branch, filling the gap with nulls.</summary>
    public void Insert(T data, GH_Path path, int index)
    {
      var branch = EnsurePath(path);
      while (branch.Count < index)
        branch.Add(default);
      branch.Insert(index, data);
    }
  }
}
