// Stands in for the node editor's Grasshopper.Kernel.GH_ComponentParamServer: the inputs and outputs of a component and their change events.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Grasshopper.Kernel
{
  public class GH_ComponentParamServer : IEnumerable<IGH_Param>
  {
    readonly IGH_Component m_owner;

    public GH_ComponentParamServer(IGH_Component owner)
    {
      m_owner = owner;
    }

    public List<IGH_Param> Input { get; } = new List<IGH_Param>();
    public List<IGH_Param> Output { get; } = new List<IGH_Param>();

    public event EventHandler<GH_ParamServerEventArgs> ParameterChanged;

    public bool RegisterInputParam(IGH_Param param) => RegisterInputParam(param, Input.Count);

    public bool RegisterInputParam(IGH_Param param, int index) => Register(Input, param, index);

    public bool RegisterOutputParam(IGH_Param param) => RegisterOutputParam(param, Output.Count);

    public bool RegisterOutputParam(IGH_Param param, int index) => Register(Output, param, index);

    bool Register(List<IGH_Param> list, IGH_Param param, int index)
    {
      if (param == null || list.Contains(param))
        return false;
      list.Insert(Math.Max(0, Math.Min(index, list.Count)), param);
      GH_ParamKinds.Set(param, list == Input ? GH_ParamKind.input : GH_ParamKind.output, m_owner);
      param.ObjectChanged -= OnParamChanged;
      param.ObjectChanged += OnParamChanged;
      OnParamChanged(param, new GH_ObjectChangedEventArgs(GH_ObjectEventType.Custom, "Registered"));
      return true;
    }

    /// <summary>Raised for a change of one of the parameters and for a parameter registered or unregistered.</summary>
    void OnParamChanged(IGH_DocumentObject sender, GH_ObjectChangedEventArgs e) => ParameterChanged?.Invoke(this, new GH_ParamServerEventArgs(e));

    public bool UnregisterInputParameter(IGH_Param param) => UnregisterInputParameter(param, true);

    /// <summary>Removes an input; isolate drops the data it held and its incoming wires.</summary>
    public bool UnregisterInputParameter(IGH_Param param, bool isolate) => Unregister(Input, param, isolate);

    public bool UnregisterOutputParameter(IGH_Param param) => UnregisterOutputParameter(param, true);

    /// <summary>Removes an output; isolate drops the data it held and its incoming wires.</summary>
    public bool UnregisterOutputParameter(IGH_Param param, bool isolate) => Unregister(Output, param, isolate);

    bool Unregister(List<IGH_Param> list, IGH_Param param, bool isolate)
    {
      if (!list.Remove(param))
        return false;
      param.ObjectChanged -= OnParamChanged;
      GH_ParamKinds.Set(param, GH_ParamKind.floating);
      if (isolate)
      {
        param.ClearData();
        param.Sources.Clear();
      }
      OnParamChanged(param, new GH_ObjectChangedEventArgs(GH_ObjectEventType.Custom, "Unregistered"));
      return true;
    }

    /// <summary>The inputs, then the outputs.</summary>
    public IEnumerator<IGH_Param> GetEnumerator() => Input.Concat(Output).GetEnumerator();

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

    /// <summary>Marks every input and output as this component's again (after parameters were replaced).</summary>
    public void RepairParamAssociations()
    {
      foreach (var param in Input)
        GH_ParamKinds.Set(param, GH_ParamKind.input, m_owner);
      foreach (var param in Output)
        GH_ParamKinds.Set(param, GH_ParamKind.output, m_owner);
    }

    public void OnParametersChanged() => (m_owner as GH_Component)?.OnObjectChanged(GH_ObjectEventType.Layout);

    /// <summary>The first name of the pool not in use (a, b, ... then a1, b1, ...).</summary>
    public static string InventUniqueNickname(string pool, IList<IGH_Param> existing)
    {
      var used = new HashSet<string>(existing.Select(p => p.NickName), StringComparer.OrdinalIgnoreCase);
      for (int round = 0; ; round++)
      {
        foreach (char c in pool)
        {
          var name = round == 0 ? c.ToString() : c.ToString() + round;
          if (!used.Contains(name))
            return name;
        }
      }
    }

    public static void WriteParamHashData(BinaryWriter writer, IGH_Param param, GH_ParamHashFields fields)
    {
      if (fields.HasFlag(GH_ParamHashFields.Name))
        writer.Write(param.Name ?? string.Empty);
      if (fields.HasFlag(GH_ParamHashFields.NickName))
        writer.Write(param.NickName ?? string.Empty);
      if (fields.HasFlag(GH_ParamHashFields.Description))
        writer.Write(param.Description ?? string.Empty);
      if (fields.HasFlag(GH_ParamHashFields.TypeName))
        writer.Write(param.TypeName ?? string.Empty);
      if (fields.HasFlag(GH_ParamHashFields.Access))
        writer.Write((int)param.Access);
      if (fields.HasFlag(GH_ParamHashFields.Optional))
        writer.Write(param.Optional);
    }
  }
}
