// Stands in for the node editor's goo proxies: the editable form of a goo item a parameter's data editor shows.
namespace Grasshopper.Kernel.Types
{
  public interface IGH_GooProxy
  {
    /// <summary>The item as text.</summary>
    string FormatInstance();
  }

  public abstract class GH_GooProxy<T> : IGH_GooProxy where T : IGH_Goo
  {
    protected GH_GooProxy(T owner)
    {
      Owner = owner;
    }

    public T Owner { get; }

    public virtual string FormatInstance() => Owner?.ToString() ?? string.Empty;
  }
}
