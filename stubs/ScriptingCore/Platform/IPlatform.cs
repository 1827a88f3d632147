// Stands in for the scripting runtime's platform contract: a host platform scripts run in.
namespace Rhino.Runtime.Code.Platform
{
  public interface IPlatform
  {
    PlatformIdentity Id { get; }
    PlatformStatus Status { get; }

    event System.Action<IPlatform, PlatfromErrorArgs> Errored;
    event System.Action<IPlatform> Unloaded;

    Execution.Debugging.IDebugControls CreateDebugControls();
    void Pause(PauseContext context);
    void Resume();
  }
}
