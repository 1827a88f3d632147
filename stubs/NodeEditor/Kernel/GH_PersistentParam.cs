// Stands in for the node editor's Grasshopper.Kernel.GH_PersistentParam<T>: a parameter whose data a user can set and keep with the document.
namespace Grasshopper.Kernel
{
  public abstract class GH_PersistentParam<T> : GH_Param<T> where T : class, Types.IGH_Goo
  {
    protected GH_PersistentParam(string name, string nickname, string description, string category, string subCategory, GH_ParamAccess access)
      : base(name, nickname, description, category, subCategory, access)
    {
    }
  }
}
