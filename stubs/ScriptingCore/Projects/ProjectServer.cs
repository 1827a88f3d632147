// Stands in for the scripting runtime's project servers: the servers that make projects of a kind, prepare their runs and answer named endpoints, and their registry.
using System.Collections.Generic;
using System.Linq;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Platform;
using Rhino.Runtime.Code.Storage;

namespace Rhino.Runtime.Code.Projects
{
  public sealed class ProjectServerIdentity
  {
    public string Name { get; }
    public string Id { get; }

    public ProjectServerIdentity(string name, string id)
    {
      Name = name;
      Id = id;
    }

    public override string ToString() => Id;
  }

  public abstract class ProjectServer : IProjectServer
  {
    public abstract ProjectServerIdentity Id { get; }
    public abstract IPlatform Platform { get; }
    public abstract IEnumerable<IStorageFilter> StorageFilters { get; }

    public abstract IProject CreateProject();

    /// <summary>A new project of this server loaded from the storage; throws when it does not load.</summary>
    public IProject CreateProject(IStorage storage)
    {
      var project = CreateProject();
      return project.TryLoad(storage) ? project : throw new StorageException($"Can not load a project from {storage.Uri}");
    }

    /// <summary>Whether the server's storage filters take the storage.</summary>
    public bool Reads(IStorage storage) => StorageFilters.OfType<StorageExtensionFilter>().Any(f => f.Matches(storage.Uri));

    public virtual IEnumerable<Param> GetArguments(LanguageSpec languageSpec) => Enumerable.Empty<Param>();

    public virtual IEnumerable<Param> GetArguments(IProject project, Code code) => Enumerable.Empty<Param>();

    public virtual bool TryPrepareContext(LanguageSpec languageSpec, RunContext context) => false;

    public virtual bool TryPrepareContext(IProject project, Code code, RunContext context) => false;

    /// <summary>Answers a named endpoint; false when the server does not know it.</summary>
    public abstract bool TryInvoke(string endpoint, InvokeContext context);
  }

  public sealed class ProjectServerRegistry : IEnumerable<IProjectServer>
  {
    readonly List<ProjectServer> m_servers = new List<ProjectServer>();

    public int Count => m_servers.Count;

    public void Register(ProjectServer server)
    {
      lock (m_servers)
        m_servers.Add(server);
    }

    public IEnumerable<ProjectServer> Query() => m_servers.ToArray();

    /// <summary>The servers whose storage filters take the storage.</summary>
    public IEnumerable<IProjectServer> WhereReads(IStorage storage) => Query().Where(s => s.Reads(storage)).ToArray();

    /// <summary>Lets the servers prepare a run of a code of the spec; true when one did.</summary>
    public bool TryPrepareContext(LanguageSpec languageSpec, RunContext context) => Query().Any(s => s.TryPrepareContext(languageSpec, context));

    /// <summary>Whether a server's storage filters take the uri.</summary>
    public bool HasServerFor(System.Uri uri) => FindServer(uri) is not null;

    /// <summary>A new project of the server the storage belongs to, loaded from it; null when no server takes it or it does not load.</summary>
    public IProject CreateProject(IStorage storage)
    {
      var project = FindServer(storage.Uri)?.CreateProject();
      return project is not null && project.TryLoad(storage) ? project : null;
    }

    public bool TryCreateProject(System.Uri uri, out IProject project)
    {
      project = RhinoCode.StorageSites.CreateStorage(uri) is { } storage ? CreateProject(storage) : null;
      return project is not null;
    }

    ProjectServer FindServer(System.Uri uri) =>
      Query().FirstOrDefault(s => s.StorageFilters.OfType<StorageExtensionFilter>().Any(f => f.Matches(uri)));

    /// <summary>The arguments every server gives codes of the spec.</summary>
    public IEnumerable<Param> GetArguments(LanguageSpec languageSpec) => Query().SelectMany(s => s.GetArguments(languageSpec)).ToArray();

    public IEnumerator<IProjectServer> GetEnumerator() => Query().GetEnumerator();

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
