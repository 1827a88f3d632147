// Stands in for the node editor's Grasshopper.Kernel.GH_ScriptComponentUtilities: what script components learn about referenced assemblies.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Grasshopper.Kernel
{
  public static class GH_ScriptComponentUtilities
  {
    /// <summary>The namespaces of the assembly's public types, sorted.</summary>
    public static List<string> FindAllNameSpaces(Assembly assembly) =>
      assembly.GetExportedTypes().Select(t => t.Namespace).Where(n => !string.IsNullOrEmpty(n)).Distinct().OrderBy(n => n).ToList();
  }
}
