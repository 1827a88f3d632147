// Stands in for the scripting runtime's project: codes, identity, settings, libraries and resources, stored in a file through the project's own read and write.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Storage;

namespace Rhino.Runtime.Code.Projects
{
  /// <summary>What a project's write is told besides the state it writes over.</summary>
  public sealed class StorableSerializerContext { }

  public class ProjectReadOnlyStorageException : Exception
  {
    public IStorageFilter Filter { get; }

    public ProjectReadOnlyStorageException(IStorageFilter filter, string message) : base(message) { Filter = filter; }
  }

  public abstract class Project<TCode, TPath, TIdentity, TSettings, TLibraries, TResources> : IProject, ISerializable
    where TCode : ProjectCode
    where TPath : ProjectPath
    where TIdentity : ProjectIdentity, new()
    where TSettings : ProjectSettings, new()
    where TLibraries : ProjectLibraries, new()
    where TResources : IEnumerable<ProjectResource>, ISerializable, new()
  {
    protected HashSet<TCode> m_codes = new HashSet<TCode>();
    /// <summary>The root of the project's tree of paths; the project's own paths and codes hang under it.</summary>
    protected readonly Uri m_rootUri = new Uri("./", UriKind.Relative);
    protected TPath m_rootPath;
    bool m_events;

    public Guid Id { get; protected set; } = Guid.NewGuid();
    public virtual TIdentity Identity { get; protected set; } = new TIdentity();
    public virtual TSettings Settings { get; protected set; } = new TSettings();
    public TLibraries Libraries { get; protected set; } = new TLibraries();
    public TResources Resources { get; protected set; } = new TResources();

    public virtual IProjectServer Server { get; set; }
    public IStorage Storage { get; private set; }
    public bool HasStorage => Storage is not null;
    public StorageStatus StoredStatus { get; private set; } = StorageStatus.None;

    /// <summary>The folder of the project file; relative resources sit under it.</summary>
    public Uri Base => Storage?.Uri.GetParentUri() ?? RhinoCode.Base;
    public LanguageSpec LanguageSpec => LanguageSpec.Any;

    ProjectIdentity IProject.Identity => Identity;
    ProjectSettings IProject.Settings => Settings;
    ProjectLibraries IProject.Libraries => Libraries;
    ProjectResources IProject.Resources => Resources as ProjectResources;

    public event Action<ILibrary> Changed;

    /// <summary>Switching events on or off tells the project, which may watch its codes meanwhile.</summary>
    public bool Events
    {
      get => m_events;
      set
      {
        if (m_events == value)
          return;
        m_events = value;
        if (value) OnEventsEnabled();
        else OnEventsDisabled();
      }
    }

    public LibraryEventFilter EventsFilter { get; set; }

    public IEnumerable<ILibraryPath> GetPaths()
    {
      lock (m_codes)
        return SafeGetPaths().ToArray();
    }

    /// <summary>The paths and codes under a path of the project's tree (a root path of another kind stands for the project's root).</summary>
    public ILibraryShelf Traverse(ILibraryPath path)
    {
      var projectPath = path as TPath ?? (path.IsRoot ? m_rootPath : null);
      if (projectPath is null)
        return new LibraryShelf<ProjectPath, TCode>(Enumerable.Empty<ProjectPath>(), Enumerable.Empty<TCode>());

      lock (m_codes)
        return new LibraryShelf<ProjectPath, TCode>(SafeTraversePaths(projectPath), SafeTraverseCodes(projectPath));
    }

    public ILibraryShelf Traverse(ILibraryPath path, ILibraryFilter filter) => ((LibraryShelf<ProjectPath, TCode>)Traverse(path)).Filter(filter);
    public event Action<IProject, ProjectLibrariesSetEventArgs> LibrariesSet;
    public event Action<IProject, ProjectResourcesSetEventArgs> ResourcesSet;
    public event Action<IProject, ProjectStorageSetEventArgs> StorageSet;

    protected Project() { m_rootPath = CreateRootPath(); }

    protected Project(Guid id)
    {
      Id = id;
      m_rootPath = CreateRootPath();
    }

    TPath CreateRootPath()
    {
      var root = CreatePath(m_rootUri);
      root.IsRoot = true;
      return root;
    }

    protected Project(Guid id, IEnumerable<TCode> codes) : this(id) { m_codes = new HashSet<TCode>(codes); }

    protected abstract TCode CreateCode(ICode code);
    protected abstract TPath CreatePath(Uri uri);

    public IEnumerable<TCode> GetCodes()
    {
      lock (m_codes)
        return SafeGetCodes().ToArray();
    }

    /// <summary>The codes at a path of the project's tree.</summary>
    public IEnumerable<TCode> GetCodes(TPath path)
    {
      lock (m_codes)
        return SafeGetCodes(path).ToArray();
    }

    // The Safe members run under the lock of the codes.
    protected virtual IEnumerable<TPath> SafeGetPaths()
    {
      yield return m_rootPath;
    }

    protected virtual IEnumerable<TCode> SafeGetCodes() => m_codes;

    protected virtual IEnumerable<TCode> SafeGetCodes(TPath path) => path.IsRoot ? SafeGetCodes() : Enumerable.Empty<TCode>();

    protected virtual IEnumerable<TPath> SafeTraversePaths(TPath path) => Enumerable.Empty<TPath>();

    protected virtual IEnumerable<TCode> SafeTraverseCodes(TPath path) => SafeGetCodes(path);

    protected virtual void OnEventsEnabled() { }

    protected virtual void OnEventsDisabled() { }

    /// <summary>Called for each code the project takes in.</summary>
    protected virtual void OnCodeAdded(TCode code) { }

    /// <summary>Adds the code under the lock of the codes and tells of the change.</summary>
    protected void LockAndAdd(TCode code)
    {
      lock (m_codes)
        m_codes.Add(code);
      OnCodeAdded(code);
      Changed?.Invoke(this);
    }

    IEnumerable<ICode> IStorageSiteLibrary.GetCodes() => GetCodes().Select(c => (ICode)c.CreateCode());

    public virtual TCode Add(TCode code)
    {
      LockAndAdd(code);
      return code;
    }

    /// <summary>Adds the code at a path of the project's tree; the plain project keeps all its codes at its root.</summary>
    public virtual TCode Add(TPath path, TCode code) => Add(code);

    /// <summary>Removes what the path holds; the plain project has no paths to remove.</summary>
    public virtual bool Remove(TPath path) => false;

    /// <summary>Removes the project's code of the id.</summary>
    public bool Remove(Guid id)
    {
      int removed;
      lock (m_codes)
        removed = m_codes.RemoveWhere(c => c.Id == id);
      if (removed > 0)
        Changed?.Invoke(this);
      return removed > 0;
    }

    /// <summary>The project's code of the id, or null.</summary>
    public ProjectCode Find(Guid id) => m_codes.FirstOrDefault(c => c.Id == id);

    public ICode FindCode(Guid id) => Find(id);

    /// <summary>Removes the project's code of the same id or uri.</summary>
    public bool Remove(ICode code)
    {
      var removed = m_codes.RemoveWhere(c => c.Id == code.Id || c.EqualsUri(code)) > 0;
      if (removed)
        Changed?.Invoke(this);
      return removed;
    }

    /// <summary>Adds a code of the project's own kind made from a runtime code.</summary>
    public TCode Add(ICode code)
    {
      return Add(CreateCode(code));
    }

    ProjectCode IProject.Add(ICode code) => Add(code);

    public IEnumerable<LanguageSpec> QueryLanguageSpecs() => m_codes.Select(c => c.LanguageSpec).Distinct();

    public virtual bool ContainsCode(ICode code) => m_codes.Any(c => c.EqualsUri(code));

    /// <summary>The targets the project can be built for: the one its settings name, if any.</summary>
    public virtual IEnumerable<ProjectBuildTarget> BuildTargets => Settings.BuildTarget is { } target ? new[] { target } : Enumerable.Empty<ProjectBuildTarget>();
    public virtual IEnumerable<ProjectPublishTarget> PublishTargets => Settings.PublishTarget is { } target ? new[] { target } : Enumerable.Empty<ProjectPublishTarget>();

    public abstract void Build(Host host, ProjectBuildTarget target, IProgress<ProgressReport> progress);
    public abstract void Publish(Host host, ProjectPublishTarget target, IProgress<ProgressReport> progress);

    /// <summary>Reads the project from the storage, which it then stores to.</summary>
    public void Load(IStorage storage)
    {
      var previous = Storage;
      Read(storage.Load());
      Storage = storage;
      StoredStatus = StorageStatus.Stored;
      StorageSet?.Invoke(this, new ProjectStorageSetEventArgs(previous));
    }

    /// <summary>Loads from the storage; false when its content does not read as a project.</summary>
    public bool TryLoad(IStorage storage)
    {
      try
      {
        Load(storage);
        return true;
      }
      catch (Exception)
      {
        return false;
      }
    }

    /// <summary>Detaches the project from its storage (the file is gone); false when it had none.</summary>
    public bool TryUnstore()
    {
      if (Storage is not { } previous)
        return false;

      Storage = null;
      StoredStatus = StorageStatus.None;
      StorageSet?.Invoke(this, new ProjectStorageSetEventArgs(previous));
      return true;
    }

    public void Store() => Store(Storage ?? throw new InvalidOperationException("Project has no storage"));

    /// <summary>Writes the project to the storage; a read-only storage filter of the project's server refuses it.</summary>
    public void Store(IStorage storage)
    {
      if ((Server as ProjectServer)?.StorageFilters.OfType<StorageExtensionFilter>().FirstOrDefault(f => f.IsReadOnly && f.Matches(storage.Uri)) is { } filter)
        throw CreateReadOnlyFilterException(filter);

      storage.Store(Write(new StorageState(storage.Uri, StorageData.Empty), new StorableSerializerContext()));
      Storage = storage;
      StoredStatus = StorageStatus.Stored;
    }

    protected abstract StorageData Write(StorageState currentState, StorableSerializerContext context);
    protected abstract void Read(StorageState currentState);

    protected virtual ProjectReadOnlyStorageException CreateReadOnlyFilterException(IStorageFilter filter) =>
      new ProjectReadOnlyStorageException(filter, $"Can not write {filter.Description}");

    public virtual void Read(IReader reader)
    {
      if (reader.TryReadGuid("id", out var id)) Id = id;
      if (reader.TryRead<TIdentity>("identity", out var identity)) Identity = identity;
      if (reader.TryRead<TSettings>("settings", out var settings)) Settings = settings;
      if (reader.TryRead<TLibraries>("libraries", out var libraries)) Libraries = libraries;
      if (reader.TryRead<TResources>("resources", out var resources)) Resources = resources;
      if (reader.TryReadArray<TCode>("codes", out var codes)) m_codes = new HashSet<TCode>(codes);
    }

    public virtual void Write(IWriter writer)
    {
      writer.WriteGuid("id", Id);
      writer.Write("identity", Identity);
      writer.Write("settings", Settings);
      writer.Write("libraries", Libraries);
      writer.Write("resources", Resources);
      writer.WriteArray("codes", m_codes);
    }
  }
}
