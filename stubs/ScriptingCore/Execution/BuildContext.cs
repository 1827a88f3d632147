// Stands in for the scripting runtime's build and run contexts: build kind, options, cache policy, inputs/outputs and output streams.
using System;
using System.Collections.Generic;
using System.IO;

namespace Rhino.Runtime.Code.Execution
{
  /// <summary>Kinds above Release are tracing builds.</summary>
  public enum BuildKind
  {
    None = -1,
    /// <summary>A plain run's build (the kind's default value).</summary>
    Release = 0,
    /// <summary>The kind a plain run builds.</summary>
    Default = Release,
    /// <summary>A run: its code is built as a release.</summary>
    Play = Release,
    /// <summary>A plain run (a script context's kind when it neither debugs nor profiles).</summary>
    Run = Release,
    Debug = 1,
    Profile = 2,
  }

  public enum CachePolicy
  {
    Standard,
    OnDemand,
    Ephemeral,
    Never,
  }

  public enum ResetStreamPolicy
  {
    Default,
    None,
    Reset,
    Restore,
    RoslynDefault,
  }

  /// <summary>A pre-processor symbol defined for a build.</summary>
  public sealed class CompileGuard
  {
    public string Identifier { get; }

    /// <summary>Whether the symbol is defined (a guard may name a symbol to leave undefined).</summary>
    public bool IsDefined { get; } = true;

    public CompileGuard(string identifier) { Identifier = identifier; }

    public CompileGuard(string identifier, bool isDefined) : this(identifier) { IsDefined = isDefined; }
  }

  public class BuildOptions
  {
    public BuildKind BuildKind { get; protected set; }
    public IList<CompileGuard> CompileGuards { get; } = new List<CompileGuard>();

    public BuildOptions(BuildKind kind) { BuildKind = kind; }
  }

  public sealed class LibraryBuildOptions : BuildOptions
  {
    /// <summary>The folder built libraries are written to.</summary>
    public string BuildPath { get; set; } = System.IO.Path.GetTempPath();

    public LibraryBuildOptions(BuildKind kind) : base(kind) { }

    public LibraryBuildOptions(BuildOptions options) : base(options.BuildKind)
    {
      foreach (var guard in options.CompileGuards)
        CompileGuards.Add(guard);
    }
  }

  public class BuildContext : BuildOptions
  {
    public ContextOptions Options { get; } = new ContextOptions();
    public CachePolicy CachePolicy { get; set; } = CachePolicy.Standard;

    public BuildContext(BuildKind kind) : base(kind) { }

    public BuildContext() : this(BuildKind.Default) { }

    /// <summary>What the code's storage held when the build or run was prepared (null for code that is not stored).</summary>
    public Storage.StorageState StorageState { get; set; }

    /// <summary>An assembly version from a time stamp and a revision.</summary>
    public static Version GetVersionFromTimeStamp(int timeStamp, int revision) => new Version(1, 0, timeStamp, revision);
  }

  public class RunContext : BuildContext
  {
    public string Name { get; }
    public ContextParams Inputs { get; } = new ContextParams();
    public ContextParams Outputs { get; } = new ContextParams(ConvertDirection.Outgoing);
    public Stream OutputStream { get; set; }
    public Stream ErrorStream { get; set; }
    public bool HasOutputStream => OutputStream is not null;
    public bool HasErrorStream => ErrorStream is not null;
    public ResetStreamPolicy ResetStreamsPolicy { get; set; } = ResetStreamPolicy.Default;
    public bool SaveCode { get; set; }
    public bool RestorePackages { get; set; }
    public bool RecordDocumentUndo { get; set; }
    /// <summary>Hears the package restore of the run.</summary>
    public ContextProgressReporter ProgressReporter { get; set; }
    /// <summary>Whether the inputs are applied to the code's params before it runs, and its outputs read back after.</summary>
    public bool AutoApplyParams { get; set; }

    /// <summary>Whether a debug run breaks at its start and at an error.</summary>
    public bool AutoBreak { get; }
    public bool AutoErrorBreak { get; }

    public RunContext() : this("Run") { }

    public RunContext(bool autoBreak, bool autoErrorBreak) : this()
    {
      AutoBreak = autoBreak;
      AutoErrorBreak = autoErrorBreak;
    }

    public RunContext(string name) : this(name, BuildKind.Release) { }

    public RunContext(string name, bool autoBreak, bool autoErrorBreak) : this(name)
    {
      AutoBreak = autoBreak;
      AutoErrorBreak = autoErrorBreak;
    }

    public RunContext(ContextIdentity identity) : this(identity.Name) { Identity = identity; }

    /// <summary>The context a traced run is known by (its name when none was given).</summary>
    public ContextIdentity Identity { get; protected set; }

    /// <summary>Gives the context another identity (a phase or an iteration of one run).</summary>
    public void Rename(ContextIdentity identity) => Identity = identity;

    /// <summary>The identity of the context (its name when none was given), as editors and script objects know it.</summary>
    public ContextIdentity Id => Identity ?? new ContextIdentity(Name);

    /// <summary>Writes the exception to the error stream; false when the context has none.</summary>
    public bool TryWriteException(Exception exception)
    {
      if (ErrorStream is null || !ErrorStream.CanWrite)
        return false;
      var bytes = System.Text.Encoding.UTF8.GetBytes(exception.Message + Environment.NewLine);
      ErrorStream.Write(bytes, 0, bytes.Length);
      ErrorStream.Flush();
      return true;
    }

    protected RunContext(string name, BuildKind kind) : base(kind) { Name = name; }

    protected RunContext(string name, BuildKind kind, bool autoBreak, bool autoErrorBreak) : this(name, kind)
    {
      AutoBreak = autoBreak;
      AutoErrorBreak = autoErrorBreak;
    }
  }

  public class DebugContext : RunContext
  {
    public DebugContext() : base("Debug", BuildKind.Debug) { }

    public DebugContext(bool autoBreak, bool autoErrorBreak) : base("Debug", BuildKind.Debug, autoBreak, autoErrorBreak) { }

    public DebugContext(ContextIdentity identity) : this() { Identity = identity; }
  }

  public class ProfileContext : RunContext
  {
    public ProfileContext() : base("Profile", BuildKind.Profile) { }

    public ProfileContext(bool autoBreak, bool autoErrorBreak) : base("Profile", BuildKind.Profile, autoBreak, autoErrorBreak) { }

    public ProfileContext(ContextIdentity identity) : this() { Identity = identity; }
  }

  public class ReadOnlyContextOptions
  {
    protected readonly Dictionary<string, object> m_values;

    public ReadOnlyContextOptions(IDictionary<string, object> values)
    {
      m_values = new Dictionary<string, object>(values);
    }

    public IEnumerable<KeyValuePair<string, object>> Values => m_values;

    public T Get<T>(string key, T defaultValue)
    {
      return m_values.TryGetValue(key, out var value) && value is T typed ? typed : defaultValue;
    }
  }

  public sealed class ContextOptions : ReadOnlyContextOptions
  {
    public ContextOptions() : base(new Dictionary<string, object>()) { }

    public object this[string key]
    {
      get => m_values.TryGetValue(key, out var value) ? value : null;
      set => m_values[key] = value;
    }

    public void Merge(ReadOnlyContextOptions options)
    {
      foreach (var pair in options.Values)
        m_values[pair.Key] = pair.Value;
    }
  }

  /// <summary>Named values passed into a run or set by it.</summary>
  public sealed partial class ContextParams
  {
    readonly Dictionary<string, object> m_values = new Dictionary<string, object>();

    public void Set(string name, object value, bool allowWrite = true, bool replace = true)
    {
      if (replace || !m_values.ContainsKey(name))
        m_values[name] = value;
    }

    public object this[string name]
    {
      get => Get(name);
      set => Set(name, value);
    }

    public bool Contains(string name) => m_values.ContainsKey(name);

    /// <summary>The names of the values set.</summary>
    public IEnumerable<string> Names => m_values.Keys;

    public object Get(string name) => m_values.TryGetValue(name, out var value) ? value : null;

    /// <summary>The value of the name; the default of T when none is set.</summary>
    public T Get<T>(string name) => Get(name) is { } value ? (T)value : default;

    public bool TryGet(string name, out object value) => m_values.TryGetValue(name, out value);

    public bool TryGet<T>(string name, out T value)
    {
      if (m_values.TryGetValue(name, out var stored) && stored is T typed)
      {
        value = typed;
        return true;
      }
      value = default;
      return false;
    }
  }
}
