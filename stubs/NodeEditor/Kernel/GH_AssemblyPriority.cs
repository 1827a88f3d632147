// Stands in for the node editor's Grasshopper.Kernel.GH_AssemblyPriority: a library's hook that runs before its components load.
namespace Grasshopper.Kernel
{
  public enum GH_LoadingInstruction
  {
    Proceed,
    Abort,
  }

  public abstract class GH_AssemblyPriority
  {
    /// <summary>Runs once when the library loads; Abort stops its components from loading.</summary>
    public abstract GH_LoadingInstruction PriorityLoad();
  }
}
