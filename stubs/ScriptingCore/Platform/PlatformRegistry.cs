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

    /// <summary>The file kinds a code may reference assemblies of (beyond .dll).</summary>
    public virtual IEnumerable<Storage.IStorageExtensionFilter> ReferenceFilters => Enumerable.Empty<Storage.IStorageExtensionFilter>();

    public virtual PlatformOptions Options => new PlatformOptions();

    /// <summary>The host document runs work on; null when it has none.</summary>
    public virtual IPlatformDocument ActiveDocument => null;

    /// <summary>The converters of host values to script values the platform adds.</summary>
    public virtual IEnumerable<Execution.IParamValueConverter> Converters => Enumerable.Empty<Execution.IParamValueConverter>();

    /// <summary>The symbols defined for every compile on the platform.</summary>
    public virtual IEnumerable<Execution.CompileGuard> GetCompileGuards(Execution.BuildKind buildKind) => Enumerable.Empty<Execution.CompileGuard>();

    /// <summary>Writes to the host's console (standard output and error when the platform has none).</summary>
    public virtual void Write(string text) => System.Console.Out.Write(text);

    public virtual void WriteError(string text) => System.Console.Error.Write(text);

    /// <summary>The path of a library the platform ships, looked for beside the running program.</summary>
    public virtual bool TryGetAssemblyPath(string name, out string path)
    {
      path = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, name);
      if (System.IO.File.Exists(path))
        return true;
      path = null;
      return false;
    }

    /// <summary>The host has loaded, is idle, or unloads.</summary>
    protected virtual void OnLoaded() => Status.EndInit();

    protected virtual void OnIdle() { }

    protected virtual void OnUnloaded() => Unloaded?.Invoke(this);

    public abstract Execution.Debugging.IDebugControls CreateDebugControls();
    public abstract void Pause(PauseContext context);
    public abstract void Resume();

    protected void OnErrored(PlatfromErrorArgs args) => Errored?.Invoke(this, args);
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

    /// <summary>The registered platform of the identity's taxon (of any, when none is given) with the highest version, or null.</summary>
    public IPlatform QueryLatest(PlatformIdentity id) =>
      this.Where(p => id is null || string.Equals(p.Id.Taxon, id.Taxon, System.StringComparison.OrdinalIgnoreCase)).OrderByDescending(p => p.Id.Version).FirstOrDefault();

    /// <summary>Readies the registered platforms not started yet (each is made when registered, so only its status is left to end); one whose start failed stays so.</summary>
    public void Activate()
    {
      foreach (var platform in this)
        if (!platform.Status.IsReady && platform.Status.Error is null)
          platform.Status.EndInit();
    }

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

    /// <summary>The path of a library a platform ships (a native library, for example), from the first platform that finds it.</summary>
    public bool TryGetAssemblyPath(string name, out string path)
    {
      foreach (var platform in m_platforms.ToArray())
        if (platform.TryGetAssemblyPath(name, out path))
          return true;
      path = null;
      return false;
    }

    /// <summary>The symbols the platforms define for a build of the kind.</summary>
    public IEnumerable<CompileGuard> GetCompileGuards(BuildKind buildKind) =>
      m_platforms.ToArray().SelectMany(p => p.GetCompileGuards(buildKind)).ToArray();

    public IEnumerable<CompileReference> GetReferences()
    {
      lock (m_platforms)
        return m_platforms.SelectMany(p => p.References).Distinct().ToArray();
    }

    /// <summary>Writes to the console of the host the platforms run in (the latest platform's, or standard output and error when none is registered).</summary>
    public void Write(string text)
    {
      if (QueryLatest(null) is Platform platform)
        platform.Write(text);
      else
        System.Console.Out.Write(text);
    }

    public void WriteError(string text)
    {
      if (QueryLatest(null) is Platform platform)
        platform.WriteError(text);
      else
        System.Console.Error.Write(text);
    }
  }
}
