// Stands in for the node editor's Grasshopper.Kernel.GH_Param<T>: a parameter holding the data a user set on it and the data of the current solution.
using System;
using System.Collections.Generic;
using System.Linq;
using GH_IO.Serialization;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel
{
  public abstract class GH_Param<T> : GH_ActiveObject, IGH_Param where T : class, IGH_Goo
  {
    protected GH_Param(string name, string nickname, string description, string category, string subCategory, GH_ParamAccess access)
      : base(name, nickname, description, category, subCategory)
    {
      Access = access;
    }

    public GH_ParamAccess Access { get; set; }
    public bool Optional { get; set; }
    public virtual string TypeName => typeof(T).Name;

    public GH_Structure<T> PersistentData { get; } = new GH_Structure<T>();
    public GH_Structure<T> VolatileData { get; } = new GH_Structure<T>();
    IGH_Structure IGH_Param.VolatileData => VolatileData;

    public Type Type => typeof(T);
    public GH_ParamKind Kind { get; internal set; } = GH_ParamKind.floating;
    public List<IGH_Param> Sources { get; } = new List<IGH_Param>();
    public int SourceCount => Sources.Count;
    public bool Locked { get; set; }

    public GH_ParamData DataType => SourceCount > 0 ? GH_ParamData.remote : PersistentData.DataCount > 0 ? GH_ParamData.local : GH_ParamData.@void;

    public bool AddVolatileDataTree(IGH_Structure tree)
    {
      if (tree is null)
        return false;
      foreach (var path in tree.Paths)
      {
        var offset = VolatileData.EnsurePath(path).Count;
        var branch = tree.get_Branch(path);
        for (int i = 0; i < branch.Count; i++)
          AddVolatileData(path, offset + i, branch[i]);
      }
      return true;
    }

    public override void CreateAttributes() => m_attributes = new Attributes.GH_Attributes<IGH_Param>(this);

    public override void ClearData()
    {
      base.ClearData();
      VolatileData.Clear();
    }

    /// <summary>Turns a value into this parameter's goo; null when it does not convert.</summary>
    protected virtual T ToGoo(object data)
    {
      if (data == null)
        return null;
      if (data is T t)
        return t;
      if (GH_Convert.ToGoo(data) is T goo)
        return goo;
      if (typeof(T).IsAbstract || typeof(T).IsInterface)
        return null;
      var target = Activator.CreateInstance<T>();
      return target.CastFrom(data) ? target : null;
    }

    /// <summary>Replaces the data set on this parameter by the values, in one branch {0}.</summary>
    public void SetPersistentData(params object[] values)
    {
      PersistentData.Clear();
      PersistentData.AppendRange(values.Select(ToGoo), new GH_Path(0));
    }

    /// <summary>The data set on the parameter becomes the data of this solution.</summary>
    public virtual void CollectData()
    {
      VolatileData.Clear();
      foreach (var path in PersistentData.Paths)
        VolatileData.AppendRange(PersistentData.get_Branch(path).Select(g => g == null ? null : (T)g.Duplicate()), path);
    }

    public void AddVolatileData(GH_Path path, int index, object data)
    {
      var branch = VolatileData.EnsurePath(path);
      while (branch.Count <= index)
        branch.Add(null);
      branch[index] = ToGoo(data);
    }

    public override bool Write(GH_IWriter writer)
    {
      base.Write(writer);
      writer.SetInt32("Access", (int)Access);
      return true;
    }

    public override bool Read(GH_IReader reader)
    {
      base.Read(reader);
      if (reader.ItemExists("Access"))
        Access = (GH_ParamAccess)reader.GetInt32("Access");
      return true;
    }
  }
}
