// Stands in for the node editor's Grasshopper.Kernel.GH_Conversion: which conversions a GH_Convert call may use.
namespace Grasshopper.Kernel
{
  public enum GH_Conversion
  {
    Primary,
    Secondary,
    Both,
  }
}
