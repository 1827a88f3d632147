// Stands in for the node editor's Grasshopper.Kernel.IGH_ContextualParameter2: a contextual parameter whose cached value can be cleared.
namespace Grasshopper.Kernel
{
  public interface IGH_ContextualParameter2 : IGH_ContextualParameter
  {
    void ClearContextualData();
  }
}
