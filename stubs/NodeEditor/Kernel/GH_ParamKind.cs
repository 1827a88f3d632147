// Stands in for the node editor's Grasshopper.Kernel.GH_ParamKind and GH_ParamData: where a parameter sits and where its data comes from.
namespace Grasshopper.Kernel
{
  public enum GH_ParamKind
  {
    unknown,
    floating,
    input,
    output,
  }

  public enum GH_ParamData
  {
    unknown,
    @void,
    local,
    remote,
  }

  interface IGH_ParamKindSetter
  {
    void SetKind(GH_ParamKind kind);
  }

  static class GH_ParamKinds
  {
    static readonly System.Runtime.CompilerServices.ConditionalWeakTable<IGH_Param, IGH_Component> s_owners = new System.Runtime.CompilerServices.ConditionalWeakTable<IGH_Param, IGH_Component>();

    /// <summary>Marks a parameter as an input or output of the component that registered it, or as floating (no owner).</summary>
    public static void Set(IGH_Param param, GH_ParamKind kind, IGH_Component owner = null)
    {
      if (param is IGH_ParamKindSetter setter)
        setter.SetKind(kind);
      s_owners.Remove(param);
      if (owner != null)
        s_owners.Add(param, owner);
    }

    /// <summary>The component the parameter was registered on; null for a floating parameter.</summary>
    public static IGH_Component OwnerComponent(this IGH_Param param) => s_owners.TryGetValue(param, out var owner) ? owner : null;
  }

  /// <summary>How the wires into a parameter are drawn.</summary>
  public enum GH_ParamWireDisplay
  {
    @default,
    faint,
    hidden,
  }
}
