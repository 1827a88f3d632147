// Stands in for the node editor's Grasshopper.Kernel.GH_PreviewMode: how a document draws its preview in the host's viewports.
namespace Grasshopper.Kernel
{
  public enum GH_PreviewMode
  {
    Disabled,
    Wireframe,
    Shaded,
  }
}
