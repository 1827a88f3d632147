// Stands in for the scripting runtime's platform registry: the hosts scripts run in and the assemblies they add to every compile.
using System.Collections.Generic;
using System.Linq;
using Rhino.Runtime.Code.Execution;

namespace Rhino.Runtime.Code.Platform
{
  public abstract class Platform : IPlatform
  {
    public abstract IEnumerable<CompileReference> References { get; }

    public abstract PlatformIdentity Id { get; }
    public PlatformStatus Status { get; } = new PlatformStatus();

    public event System.Action<IPlatform, PlatfromErrorArgs> Errored;
    public event System.Action<IPlatform> Unloaded;

    public virtual IEnumerable<Projects.ProjectPublishTarget> PublishTargets => Enumerable.Empty<Projects.ProjectPublishTarget>();

    public virtual Telemetry Telemetry => null;

    public virtual IEnumerable<Editing.EditorLibrary> EditorLibraries => Enumerable.Empty<Editing.EditorLibrary>();

    public abstract Execution.Debugging.IDebugControls CreateDebugControls();
    public abstract void Pause(PauseContext context);
    public abstract void Resume();

    protected void OnErrored(PlatfromErrorArgs args) => Errored?.Invoke(this, args);

    protected void OnUnloaded() => Unloaded?.Invoke(this);
  }

  public sealed class PlatformRegistry : IEnumerable<IPlatform>
  {
    readonly List<Platform> m_platforms = new List<Platform>();

    public event Registry.ItemRegisterd<IPlatform> Registered;

    public void Register(Platform platform)
    {
      lock (m_platforms)
        m_platforms.Add(platform);
      Registered?.Invoke(platform);
    }

    public IEnumerable<IPlatform> WherePasses(System.Func<IPlatform, bool> filter) => this.Where(filter).ToArray();

    /// <summary>The registered platform of the identity's taxon with the highest version, or null.</summary>
    public IPlatform QueryLatest(PlatformIdentity id) =>
      this.Where(p => string.Equals(p.Id.Taxon, id?.Taxon, System.StringComparison.OrdinalIgnoreCase)).OrderByDescending(p => p.Id.Version).FirstOrDefault();

    /// <summary>Asks every platform to hold until resumed (the editor restoring packages, for example).</summary>
    public void Pause(PauseContext context)
    {
      foreach (var platform in this)
        platform.Pause(context);
    }

    public void Resume()
    {
      foreach (var platform in this)
        platform.Resume();
    }

    public int Count
    {
      get { lock (m_platforms) return m_platforms.Count; }
    }

    /// <summary>The registered platforms the spec passes.</summary>
    public IEnumerable<IPlatform> WherePasses(PlatformSpec spec) => this.Where(spec.Passes).ToArray();

    public IEnumerator<IPlatform> GetEnumerator()
    {
      lock (m_platforms)
        return m_platforms.ToList<IPlatform>().GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

    /// <summary>The path of a library the platforms ship (a native library, for example), looked for beside the running program.</summary>
    public bool TryGetAssemblyPath(string name, out string path)
    {
      path = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, name);
      if (System.IO.File.Exists(path))
        return true;
      path = null;
      return false;
    }

    public IEnumerable<CompileReference> GetReferences()
    {
      lock (m_platforms)
        return m_platforms.SelectMany(p => p.References).Distinct().ToArray();
    }

    /// <summary>Writes to the console of the host the platforms run in (its standard output and error).</summary>
    public void Write(string text) => System.Console.Out.Write(text);

    public void WriteError(string text) => System.Console.Error.Write(text);
  }
}
