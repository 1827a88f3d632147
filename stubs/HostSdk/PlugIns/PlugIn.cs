// Stands in for the host SDK's plug-in base class: the host makes one instance of each subclass and calls its load hook.
namespace Rhino.PlugIns
{
  public abstract class PlugIn
  {
    /// <summary>The plug-in's settings, kept by the host for the session.</summary>
    public PersistentSettings Settings { get; } = new PersistentSettings();

    /// <summary>When the host loads the plug-in.</summary>
    public virtual PlugInLoadTime LoadTime { get { return PlugInLoadTime.AtStartup; } }

    /// <summary>The object the plug-in hands to other code that asks for it; null when it offers none.</summary>
    public virtual object GetPlugInObject()
    {
      return null;
    }

    /// <summary>Called by the host once the plug-in is created.</summary>
    protected virtual LoadReturnCode OnLoad(ref string errorMessage)
    {
      return LoadReturnCode.Success;
    }

    /// <summary>Called by the host when it closes.</summary>
    protected virtual void OnShutdown()
    {
    }
  }
}
