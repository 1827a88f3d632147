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

  static class GH_ParamKinds
  {
    /// <summary>Marks a parameter as an input or output of the component that registered it.</summary>
    public static void Set(IGH_Param param, GH_ParamKind kind)
    {
      var property = param.GetType().GetProperty(nameof(IGH_Param.Kind));
      property?.GetSetMethod(true)?.Invoke(param, new object[] { kind });
    }
  }
}
