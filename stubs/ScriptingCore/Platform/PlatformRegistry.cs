// Stands in for the scripting runtime's platform registry: the hosts scripts run in and the assemblies they add to every compile.
using System.Collections.Generic;
using System.Linq;
using Rhino.Runtime.Code.Execution;

namespace Rhino.Runtime.Code.Platform
{
  public abstract class Platform
  {
    public abstract IEnumerable<CompileReference> References { get; }
  }

  public sealed class PlatformRegistry
  {
    readonly List<Platform> m_platforms = new List<Platform>();

    public void Register(Platform platform)
    {
      lock (m_platforms)
        m_platforms.Add(platform);
    }

    public IEnumerable<CompileReference> GetReferences()
    {
      lock (m_platforms)
        return m_platforms.SelectMany(p => p.References).Distinct().ToArray();
    }
  }
}
