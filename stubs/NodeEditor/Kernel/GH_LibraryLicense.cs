// Stands in for the node editor's Grasshopper.Kernel.GH_LibraryLicense enum.
namespace Grasshopper.Kernel
{
  public enum GH_LibraryLicense
  {
    unset,
    supplied,
  }
}
