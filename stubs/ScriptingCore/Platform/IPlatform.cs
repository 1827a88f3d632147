// Stands in for the scripting runtime's platform contract: a host platform scripts run in.
namespace Rhino.Runtime.Code.Platform
{
  public interface IPlatform
  {
    PlatformIdentity Id { get; }
    PlatformStatus Status { get; }

    event System.Action<IPlatform, PlatfromErrorArgs> Errored;
    event System.Action<IPlatform> Unloaded;

    /// <summary>Where projects built on this platform can be published.</summary>
    System.Collections.Generic.IEnumerable<Projects.ProjectPublishTarget> PublishTargets { get; }

    /// <summary>The assemblies the platform adds to every compile.</summary>
    System.Collections.Generic.IEnumerable<Execution.CompileReference> References { get; }

    /// <summary>Where the platform sends usage events; null when it sends none.</summary>
    Telemetry Telemetry { get; }

    /// <summary>The help libraries the platform offers the editor.</summary>
    System.Collections.Generic.IEnumerable<Editing.EditorLibrary> EditorLibraries { get; }

    Execution.Debugging.IDebugControls CreateDebugControls();
    void Pause(PauseContext context);
    void Resume();
  }
}
