// Stands in for the host SDK's plug-in base class: the host makes one instance of each subclass and calls its load hook.
namespace Rhino.PlugIns
{
  public abstract class PlugIn
  {
    /// <summary>Called by the host once the plug-in is created.</summary>
    protected virtual LoadReturnCode OnLoad(ref string errorMessage)
    {
      return LoadReturnCode.Success;
    }
  }
}
