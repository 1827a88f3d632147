// Stands in for the node editor's Grasshopper.Kernel.GH_StringPattern: the names a variable-parameter manager gives new parameters.
namespace Grasshopper.Kernel
{
  public class GH_StringPattern
  {
    public int StackDepth { get; set; } = 1;

    public string CharPool { get; private set; } = string.Empty;

    public void SetCharPool(string pool) => CharPool = pool ?? string.Empty;
  }
}
