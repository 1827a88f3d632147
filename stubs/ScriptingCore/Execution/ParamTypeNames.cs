// Stands in for the scripting runtime's parameter type helpers: a type's default value and its name as a text that imports some namespaces writes it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Runtime.Code
{
  public sealed partial class ParamType
  {
    /// <summary>The value of an unset parameter: default of a value type, else null.</summary>
    public object DefaultValue => Type != null && Type.IsValueType ? Activator.CreateInstance(Type) : null;

    /// <summary>Keywords for primitives; other types by their name alone when their namespace is imported, else in full.</summary>
    public string GetShortTypeName(IEnumerable<string> namespaces) => GetShortTypeName(Type, new HashSet<string>(namespaces ?? Enumerable.Empty<string>()));

    static string GetShortTypeName(Type type, HashSet<string> namespaces)
    {
      foreach (var p in s_primitives)
        if (p.Value == type)
          return p.Key;
      if (type.IsArray)
        return GetShortTypeName(type.GetElementType(), namespaces) + "[]";
      var name = type.IsNested ? GetShortTypeName(type.DeclaringType, namespaces) + "." + type.Name
        : namespaces.Contains(type.Namespace) ? type.Name : type.Namespace + "." + type.Name;
      if (!type.IsGenericType)
        return name;
      return name.Substring(0, name.IndexOf('`')) + "<" + string.Join(", ", type.GetGenericArguments().Select(a => GetShortTypeName(a, namespaces))) + ">";
    }
  }
}
