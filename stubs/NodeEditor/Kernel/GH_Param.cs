// Stands in for the node editor's Grasshopper.Kernel.GH_Param<T>: a parameter holding the data a user set on it and the data of the current solution.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GH_IO.Serialization;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel
{
  public abstract class GH_Param<T> : GH_ActiveObject, IGH_Param, IGH_ParamKindSetter, IGH_ProxySources where T : class, IGH_Goo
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
    /// <summary>The data of the current solution.</summary>
    protected GH_Structure<T> m_data = new GH_Structure<T>();
    public GH_Structure<T> VolatileData => m_data;
    IGH_Structure IGH_Param.VolatileData => VolatileData;

    public Type Type => typeof(T);
    GH_ParamKind m_kind = GH_ParamKind.floating;
    public virtual GH_ParamKind Kind => m_kind;
    void IGH_ParamKindSetter.SetKind(GH_ParamKind kind) => m_kind = kind;
    public GH_ParamWireDisplay WireDisplay { get; set; } = GH_ParamWireDisplay.@default;
    /// <summary>Whether the parameter's geometry is left out of the viewport preview.</summary>
    public bool Hidden { get; set; }
    public List<IGH_Param> Sources { get; } = new List<IGH_Param>();
    public int SourceCount => Sources.Count;

    public GH_ParamData DataType => SourceCount > 0 ? GH_ParamData.remote : PersistentData.DataCount > 0 ? GH_ParamData.local : GH_ParamData.@void;

    /// <summary>Data put in from outside (a whole tree) is the parameter's data until it is expired: solutions keep it.</summary>
    bool m_dataFromOutside;

    public bool AddVolatileDataTree(IGH_Structure tree)
    {
      if (tree is null)
        return false;
      m_dataFromOutside = true;
      foreach (var path in tree.Paths)
      {
        var offset = VolatileData.EnsurePath(path).Count;
        var branch = tree.get_Branch(path);
        for (int i = 0; i < branch.Count; i++)
          AddVolatileData(path, offset + i, branch[i]);
      }
      return true;
    }

    public override void CreateAttributes() => m_attributes = new Attributes.GH_FloatingParamAttributes(this);

    /// <summary>The ids of the sources read from an archive, wired up once the document is read.</summary>
    readonly List<Guid> m_proxySources = new List<Guid>();

    public void ClearProxySources() => m_proxySources.Clear();

    void IGH_ProxySources.ResolveProxySources(GH_Document document)
    {
      foreach (var id in m_proxySources)
        if (document.FindObject(id, false) is IGH_Param source)
          AddSource(source);
      m_proxySources.Clear();
    }

    public void AddSource(IGH_Param source)
    {
      if (source != null && source != this && !Sources.Contains(source))
        Sources.Add(source);
    }

    /// <summary>An input is principal when its component's data matching follows it; other parameters cannot be.</summary>
    public GH_PrincipalState IsPrincipal
    {
      get
      {
        if (Kind != GH_ParamKind.input || !(this.OwnerComponent() is GH_Component owner))
          return GH_PrincipalState.CannotBePrincipal;
        return owner.PrincipalParameterIndex >= 0 && owner.Params.Input.IndexOf(this) == owner.PrincipalParameterIndex ? GH_PrincipalState.IsPrincipal : GH_PrincipalState.IsNotPrincipal;
      }
    }

    /// <summary>Makes this input the principal one of its component, or stops it being that.</summary>
    public void SetPrincipal(bool isPrincipal, bool recursive, bool recordUndo)
    {
      if (IsPrincipal == GH_PrincipalState.CannotBePrincipal || (IsPrincipal == GH_PrincipalState.IsPrincipal) == isPrincipal)
        return;
      if (recordUndo)
        RecordUndoEvent("Principal");
      var owner = (GH_Component)this.OwnerComponent();
      owner.PrincipalParameterIndex = isPrincipal ? owner.Params.Input.IndexOf(this) : -1;
    }

    public override void ClearData()
    {
      base.ClearData();
      if (!m_dataFromOutside)
        VolatileData.Clear();
    }

    public override void ExpireSolution(bool recompute)
    {
      m_dataFromOutside = false;
      base.ExpireSolution(recompute);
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

    /// <summary>The data of the sources (or, with none, the data set on the parameter) becomes the data of this solution; then it is post-processed.</summary>
    public virtual void CollectData()
    {
      if (m_dataFromOutside)
        return;
      VolatileData.Clear();
      if (SourceCount > 0)
      {
        foreach (var source in Sources)
          foreach (var path in source.VolatileData.Paths)
            VolatileData.AppendRange(source.VolatileData.get_Branch(path).Cast<IGH_Goo>().Select(ToGoo), path);
      }
      else
      {
        foreach (var path in PersistentData.Paths)
          VolatileData.AppendRange(PersistentData.get_Branch(path).Select(g => g == null ? null : (T)g.Duplicate()), path);
      }
      PostProcessData();
      OnVolatileDataCollected();
    }

    public virtual void PostProcessData() { }

    protected virtual void OnVolatileDataCollected() { }

    /// <summary>The state badges drawn on the parameter.</summary>
    public virtual GH_StateTagList StateTags => new GH_StateTagList();

    public override bool AppendMenuItems(ToolStripDropDown menu)
    {
      Menu_AppendObjectName(menu);
      Menu_AppendExtractParameter(menu);
      AppendAdditionalMenuItems(menu);
      return true;
    }

    protected virtual void Menu_AppendExtractParameter(ToolStripDropDown menu) => Menu_AppendItem(menu, "Extract parameter", null, SourceCount == 0);

    protected void Menu_AppendWireDisplay(ToolStripDropDown menu)
    {
      var item = Menu_AppendItem(menu, "Wire Display");
      foreach (GH_ParamWireDisplay display in Enum.GetValues(typeof(GH_ParamWireDisplay)))
        Menu_AppendItem(item.DropDown, display.ToString(), (s, e) => WireDisplay = display, true, WireDisplay == display);
    }

    protected void Menu_AppendDisconnectWires(ToolStripDropDown menu) => Menu_AppendItem(menu, "Disconnect", (s, e) => Sources.Clear(), SourceCount > 0);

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
      writer.SetInt32("SourceCount", SourceCount);
      for (int i = 0; i < SourceCount; i++)
        writer.SetGuid("Source", i, Sources[i].InstanceGuid);
      return true;
    }

    public override bool Read(GH_IReader reader)
    {
      base.Read(reader);
      if (reader.ItemExists("Access"))
        Access = (GH_ParamAccess)reader.GetInt32("Access");
      m_proxySources.Clear();
      int count = 0;
      if (reader.TryGetInt32("SourceCount", ref count))
        for (int i = 0; i < count; i++)
          m_proxySources.Add(reader.GetGuid("Source", i));
      return true;
    }
  }

  /// <summary>A parameter that keeps the ids of its sources read from an archive until the document wires them up.</summary>
  interface IGH_ProxySources
  {
    void ResolveProxySources(GH_Document document);
  }
}
