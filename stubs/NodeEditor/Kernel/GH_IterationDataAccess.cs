// Stands in for the node editor's data matching: walks the inputs branch by branch (longest list within a branch; the branches of the principal input, when set) and collects the outputs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel
{
  /// <summary>
  /// Unlike Grasshopper, which gives each iteration's list its own sub-branch when a list output
  /// follows item inputs, this stub appends every iteration's output to the one branch of the
  /// current input path.
  /// </summary>
  internal class GH_IterationDataAccess : IGH_DataAccess
  {
    readonly GH_Component m_component;
    readonly int m_branchCount;
    readonly IGH_Param m_master;
    readonly HashSet<int> m_noGaps = new HashSet<int>();
    readonly HashSet<int> m_set = new HashSet<int>();
    int m_branch;
    int m_item = -1;
    int m_itemCount;

    public GH_IterationDataAccess(GH_Component component)
    {
      m_component = component;
      var matched = component.Params.Input.Where(p => p.Access != GH_ParamAccess.tree).ToList();
      // The principal input, when there is one, gives the branches; else the input with the most.
      int principal = component.PrincipalParameterIndex;
      m_master = principal >= 0 && principal < component.Params.Input.Count && matched.Contains(component.Params.Input[principal])
        ? component.Params.Input[principal]
        : matched.OrderByDescending(p => p.VolatileData.PathCount).FirstOrDefault();
      m_branchCount = Math.Max(1, m_master?.VolatileData.PathCount ?? 0);
      m_itemCount = ItemCount();
      Iteration = -1;
    }

    public int Iteration { get; private set; }

    GH_Path CurrentPath => m_master != null && m_master.VolatileData.PathCount > 0
      ? m_master.VolatileData.Paths[Math.Min(m_branch, m_master.VolatileData.PathCount - 1)]
      : new GH_Path(0);

    int ItemCount()
    {
      var counts = m_component.Params.Input.Where(p => p.Access == GH_ParamAccess.item).Select(p => Branch(p).Count);
      return Math.Max(1, counts.DefaultIfEmpty(0).Max());
    }

    IList Branch(IGH_Param param)
    {
      var data = param.VolatileData;
      if (data.PathCount == 0)
        return new List<object>();
      return data.get_Branch(data.Paths[Math.Min(m_branch, data.PathCount - 1)]);
    }

    /// <summary>Moves to the next item, or the next branch when the items of this one are done.</summary>
    public bool NextIteration()
    {
      if (Iteration >= 0)
        FillGaps();
      m_item++;
      if (m_item >= m_itemCount)
      {
        m_branch++;
        if (m_branch >= m_branchCount)
          return false;
        m_item = 0;
        m_itemCount = ItemCount();
      }
      Iteration++;
      m_set.Clear();
      return true;
    }

    void FillGaps()
    {
      for (int i = 0; i < m_component.Params.Output.Count; i++)
      {
        var param = m_component.Params.Output[i];
        if (param.Access == GH_ParamAccess.item && !m_set.Contains(i) && !m_noGaps.Contains(i))
          Append(param, null);
      }
    }

    public void DisableGapLogic(int paramIndex) => m_noGaps.Add(paramIndex);

    static bool Convert<T>(object item, ref T destination)
    {
      if (item == null)
        return false;
      if (item is T t)
      {
        destination = t;
        return true;
      }
      return item is IGH_Goo goo && goo.CastTo(ref destination);
    }

    public bool GetData<T>(int index, ref T destination)
    {
      var branch = Branch(m_component.Params.Input[index]);
      if (branch.Count == 0)
        return false;
      // A value that does not convert only gives false here; Grasshopper also adds a data
      // conversion runtime error to the component.
      return Convert(branch[Math.Min(m_item, branch.Count - 1)], ref destination);
    }

    public bool GetDataList<T>(int index, List<T> list)
    {
      foreach (var item in Branch(m_component.Params.Input[index]))
      {
        T value = default(T);
        Convert(item, ref value);
        list.Add(value);
      }
      return true;
    }

    public bool GetDataTree<T>(int index, out GH_Structure<T> tree) where T : IGH_Goo
    {
      var data = m_component.Params.Input[index].VolatileData;
      tree = data as GH_Structure<T>;
      if (tree != null)
        return true;
      tree = new GH_Structure<T>();
      foreach (var path in data.Paths)
      {
        var branch = tree.EnsurePath(path);
        foreach (var item in data.get_Branch(path))
        {
          T value = default(T);
          Convert(item, ref value);
          branch.Add(value);
        }
      }
      return true;
    }

    void Append(IGH_Param param, object data)
    {
      var path = CurrentPath;
      var branch = param.VolatileData.get_Branch(path);
      param.AddVolatileData(path, branch?.Count ?? 0, data);
    }

    public bool SetData(int paramIndex, object data)
    {
      if (paramIndex < 0 || paramIndex >= m_component.Params.Output.Count)
        return false;
      m_set.Add(paramIndex);
      Append(m_component.Params.Output[paramIndex], data);
      return true;
    }

    public bool SetDataList(int paramIndex, IEnumerable data)
    {
      if (paramIndex < 0 || paramIndex >= m_component.Params.Output.Count)
        return false;
      m_set.Add(paramIndex);
      if (data != null)
        foreach (var item in data)
          Append(m_component.Params.Output[paramIndex], item);
      return true;
    }

    public bool SetDataTree(int paramIndex, IGH_Structure tree) => SetTree(paramIndex, tree?.Paths, p => tree.get_Branch(p));

    public bool SetDataTree(int paramIndex, IGH_DataTree tree) => SetTree(paramIndex, tree?.Paths, p => tree.Branch(p));

    /// <summary>Appends each branch of a tree to the output under its own path.</summary>
    bool SetTree(int paramIndex, IList<GH_Path> paths, Func<GH_Path, IList> branch)
    {
      if (paramIndex < 0 || paramIndex >= m_component.Params.Output.Count || paths == null)
        return false;
      m_set.Add(paramIndex);
      var param = m_component.Params.Output[paramIndex];
      foreach (var path in paths)
        foreach (var item in branch(path))
          param.AddVolatileData(path, param.VolatileData.get_Branch(path)?.Count ?? 0, item);
      return true;
    }
  }
}
