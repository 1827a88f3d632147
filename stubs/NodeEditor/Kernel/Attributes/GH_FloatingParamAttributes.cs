// Stands in for the node editor's Grasshopper.Kernel.Attributes.GH_FloatingParamAttributes: the canvas attributes of a parameter standing on its own.
namespace Grasshopper.Kernel.Attributes
{
  public class GH_FloatingParamAttributes : GH_Attributes<IGH_Param>
  {
    public GH_FloatingParamAttributes(IGH_Param owner) : base(owner) { }
  }
}
