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

    /// <summary>The object's type and its public properties and methods, in C# form.</summary>
    public static string ReflectType_CS(object obj) => ReflectType_CS(obj, null);

    /// <summary>The object's type and its public methods of the name (all its public members when the name is null).</summary>
    public static string ReflectType_CS(object obj, string methodName)
    {
      if (obj == null)
        return "null";
      var type = obj.GetType();
      var lines = new List<string> { type.FullName };
      if (methodName == null)
        lines.AddRange(type.GetProperties().Select(p => $"  {p.PropertyType.Name} {p.Name} {{ {(p.CanRead ? "get; " : "")}{(p.CanWrite ? "set; " : "")}}}"));
      lines.AddRange(type.GetMethods().Where(m => !m.IsSpecialName && (methodName == null || m.Name == methodName))
        .Select(m => $"  {m.ReturnType.Name} {m.Name}({string.Join(", ", m.GetParameters().Select(a => a.ParameterType.Name + " " + a.Name))})"));
      return string.Join(System.Environment.NewLine, lines);
    }
  }
}
