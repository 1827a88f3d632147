// Stands in for the node editor's Grasshopper.Kernel.GH_Component: a component with registered inputs and outputs that solves through data access.
using System.Windows.Forms;
using GH_IO.Serialization;
using Rhino.Geometry;

namespace Grasshopper.Kernel
{
  public abstract class GH_Component : GH_ActiveObject, IGH_Component
  {
    protected GH_Component()
    {
      PostConstructor();
    }

    protected GH_Component(string name, string nickname, string description, string category, string subCategory)
      : base(name, nickname, description, category, subCategory)
    {
      PostConstructor();
    }

    void PostConstructor()
    {
      Params = new GH_ComponentParamServer(this);
      RegisterInputParams(new GH_InputParamManager(this));
      RegisterOutputParams(new GH_OutputParamManager(this));
    }

    public GH_ComponentParamServer Params { get; private set; }

    /// <summary>The index of the input whose data structure the outputs follow; -1 for none.</summary>
    public int PrincipalParameterIndex { get; set; } = -1;

    protected abstract void RegisterInputParams(GH_InputParamManager pManager);
    protected abstract void RegisterOutputParams(GH_OutputParamManager pManager);
    protected abstract void SolveInstance(IGH_DataAccess DA);

    protected virtual void BeforeSolveInstance() { }
    protected virtual void AfterSolveInstance() { }

    public override void CreateAttributes() => m_attributes = new Attributes.GH_ComponentAttributes(this);

    protected virtual void AppendAdditionalComponentMenuItems(ToolStripDropDown menu) { }

    /// <summary>A component's own items come from AppendAdditionalComponentMenuItems.</summary>
    public override void AppendAdditionalMenuItems(ToolStripDropDown menu) => AppendAdditionalComponentMenuItems(menu);

    /// <summary>
    /// Always the empty box here, unlike the node editor, where a component's clipping box encloses
    /// the preview geometry of its outputs.
    /// </summary>
    public virtual BoundingBox ClippingBox => BoundingBox.Empty;

    /// <summary>
    /// Draws nothing here, unlike the node editor, where a component draws its outputs' preview
    /// meshes without overriding this.
    /// </summary>
    public virtual void DrawViewportMeshes(IGH_PreviewArgs args) { }

    /// <summary>
    /// Draws nothing here, unlike the node editor, where a component draws its outputs' preview
    /// wires without overriding this.
    /// </summary>
    public virtual void DrawViewportWires(IGH_PreviewArgs args) { }

    public override void ClearData()
    {
      base.ClearData();
      foreach (var param in Params.Input)
        param.ClearData();
      foreach (var param in Params.Output)
        param.ClearData();
    }

    /// <summary>Collects the inputs' data and runs SolveInstance once per iteration; a locked component keeps no data.</summary>
    public void ComputeData()
    {
      ClearData();
      if (Locked)
        return;
      foreach (var param in Params.Input)
        param.CollectData();
      BeforeSolveInstance();
      var access = new GH_IterationDataAccess(this);
      while (access.NextIteration())
        SolveInstance(access);
      AfterSolveInstance();
    }

    public override bool Write(GH_IWriter writer)
    {
      base.Write(writer);
      // The type of each parameter, so a variable-parameter component gets the same ones back.
      writer.SetInt32("InputCount", Params.Input.Count);
      for (int i = 0; i < Params.Input.Count; i++)
        writer.SetGuid("InputId", i, Params.Input[i].ComponentGuid);
      writer.SetInt32("OutputCount", Params.Output.Count);
      for (int i = 0; i < Params.Output.Count; i++)
        writer.SetGuid("OutputId", i, Params.Output[i].ComponentGuid);
      for (int i = 0; i < Params.Input.Count; i++)
        Params.Input[i].Write(writer.CreateChunk("param_input", i));
      for (int i = 0; i < Params.Output.Count; i++)
        Params.Output[i].Write(writer.CreateChunk("param_output", i));
      return true;
    }

    public override bool Read(GH_IReader reader)
    {
      base.Read(reader);
      if (this is IGH_VariableParameterComponent)
      {
        RestoreParams(reader, "Input", Params.Input);
        RestoreParams(reader, "Output", Params.Output);
      }
      for (int i = 0; i < Params.Input.Count; i++)
      {
        var chunk = reader.FindChunk("param_input", i);
        if (chunk != null)
          Params.Input[i].Read(chunk);
      }
      for (int i = 0; i < Params.Output.Count; i++)
      {
        var chunk = reader.FindChunk("param_output", i);
        if (chunk != null)
          Params.Output[i].Read(chunk);
      }
      return true;
    }

    /// <summary>Makes the side's parameters the ones the archive lists: one of the saved type where the current one differs, none past the saved count.</summary>
    void RestoreParams(GH_IReader reader, string side, System.Collections.Generic.List<IGH_Param> list)
    {
      int count = 0;
      if (!reader.TryGetInt32(side + "Count", ref count))
        return;
      bool input = list == Params.Input;
      for (int i = 0; i < count; i++)
      {
        var id = reader.GetGuid(side + "Id", i);
        if (i < list.Count && list[i].ComponentGuid == id)
          continue;
        if (!(Instances.ComponentServer.EmitObject(id) is IGH_Param param))
          continue;
        if (i < list.Count)
          _ = input ? Params.UnregisterInputParameter(list[i]) : Params.UnregisterOutputParameter(list[i]);
        _ = input ? Params.RegisterInputParam(param, i) : Params.RegisterOutputParam(param, i);
      }
      while (list.Count > count)
        _ = input ? Params.UnregisterInputParameter(list[list.Count - 1]) : Params.UnregisterOutputParameter(list[list.Count - 1]);
    }
  }
}
