// Stands in for the scripting runtime's invoke context: the named inputs a project-server endpoint reads and the outputs it sets.
namespace Rhino.Runtime.Code.Execution
{
  public sealed class InvokeContext
  {
    public ContextParams Inputs { get; } = new ContextParams();
    public ContextParams Outputs { get; } = new ContextParams();
  }
}
