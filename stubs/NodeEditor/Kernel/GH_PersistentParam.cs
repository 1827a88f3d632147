// Stands in for the node editor's Grasshopper.Kernel.GH_PersistentParam<T>: a parameter whose data a user can set and keep with the document.
namespace Grasshopper.Kernel
{
  public abstract class GH_PersistentParam<T> : GH_Param<T> where T : class, Types.IGH_Goo
  {
    protected GH_PersistentParam(string name, string nickname, string description, string category, string subCategory)
      : this(name, nickname, description, category, subCategory, GH_ParamAccess.item)
    {
    }

    protected GH_PersistentParam(string name, string nickname, string description, string category, string subCategory, GH_ParamAccess access)
      : base(name, nickname, description, category, subCategory, access)
    {
    }

    /// <summary>Asks the user for one item (no one is asked here: cancel) to set on the parameter.</summary>
    protected virtual GH_GetterResult Prompt_Singular(ref T value) => GH_GetterResult.cancel;

    /// <summary>Asks the user for a list of items to set on the parameter.</summary>
    protected virtual GH_GetterResult Prompt_Plural(ref System.Collections.Generic.List<T> values) => GH_GetterResult.cancel;
  }

  public enum GH_GetterResult
  {
    success,
    cancel,
    accept,
  }
}
