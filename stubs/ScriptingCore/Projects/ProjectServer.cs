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
    public string Title { get; }
    public string Id { get; }

    public ProjectServerIdentity(string title, string id)
    {
      Title = title;
      Id = id;
    }

    public override string ToString() => Id;
  }

  public abstract class ProjectServer
  {
    public abstract ProjectServerIdentity Id { get; }
    public abstract IPlatform Platform { get; }
    public abstract IEnumerable<IStorageFilter> StorageFilters { get; }

    public abstract IProject CreateProject();

    public virtual IEnumerable<Param> GetArguments(LanguageSpec languageSpec) => Enumerable.Empty<Param>();

    public virtual IEnumerable<Param> GetArguments(IProject project, Code code) => Enumerable.Empty<Param>();

    public virtual bool TryPrepareContext(LanguageSpec languageSpec, RunContext context) => false;

    public virtual bool TryPrepareContext(IProject project, Code code, RunContext context) => false;

    /// <summary>Answers a named endpoint; false when the server does not know it.</summary>
    public abstract bool TryInvoke(string endpoint, InvokeContext context);
  }

  public sealed class ProjectServerRegistry
  {
    readonly List<ProjectServer> m_servers = new List<ProjectServer>();

    public int Count => m_servers.Count;

    public void Register(ProjectServer server)
    {
      lock (m_servers)
        m_servers.Add(server);
    }

    public IEnumerable<ProjectServer> Query() => m_servers.ToArray();
  }
}
