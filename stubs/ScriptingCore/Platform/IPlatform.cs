// Stands in for the scripting runtime's platform contract: a host platform scripts run in.
namespace Rhino.Runtime.Code.Platform
{
  public interface IPlatform
  {
  }
}
