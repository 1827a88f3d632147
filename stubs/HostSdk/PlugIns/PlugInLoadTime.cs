// Stands in for the host SDK's plug-in load times.
namespace Rhino.PlugIns
{
  public enum PlugInLoadTime
  {
    AtStartup,
    WhenNeeded
  }
}
