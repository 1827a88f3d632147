// Stands in for the scripting runtime's platform registry: the hosts scripts run in and the assemblies they add to every compile.
using System.Collections.Generic;
using System.Linq;
using Rhino.Runtime.Code.Execution;

namespace Rhino.Runtime.Code.Platform
{
  public abstract class Platform : IPlatform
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
