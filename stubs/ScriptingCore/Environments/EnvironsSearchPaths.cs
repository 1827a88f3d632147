// Stands in for the scripting runtime's module search paths of a language's environments: they are kept by the shared Python environment.
using System;
using System.Collections.Generic;

namespace Rhino.Runtime.Code.Environments
{
  public static class EnvironsSearchPaths
  {
    /// <summary>Sets the module search paths of the shared environment; only a Python environment has them.</summary>
    public static void SetSearchPaths(this IEnvirons environs, IEnumerable<string> paths)
    {
      if (environs.Shared is not PythonEnviron python)
        throw new NotSupportedException($"{environs.Shared} has no module search paths");

      python.SetSearchPaths(paths);
    }
  }
}
