// Stands in for the scripting runtime's parameter model: typed and copied parameters that read and write themselves, parameter specs, sets and collections.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rhino.Runtime.Code.Serialization;

namespace Rhino.Runtime.Code
{
  /// <summary>The value type of a parameter.</summary>
  public sealed partial class ParamType
  {
    public static ParamType Any { get; } = new ParamType(typeof(object));

    public Type Type { get; }

    public ParamType(Type type) { Type = type; }

    public override bool Equals(object obj) => obj is ParamType other && other.Type == Type;

    public override int GetHashCode() => Type?.GetHashCode() ?? 0;

    public static bool operator ==(ParamType a, ParamType b) => a is null ? b is null : a.Equals(b);

    public static bool operator !=(ParamType a, ParamType b) => !(a == b);

    static readonly Dictionary<string, Type> s_primitives = new Dictionary<string, Type>
    {
      ["bool"] = typeof(bool), ["byte"] = typeof(byte), ["char"] = typeof(char), ["short"] = typeof(short),
      ["int"] = typeof(int), ["long"] = typeof(long), ["float"] = typeof(float), ["double"] = typeof(double),
      ["decimal"] = typeof(decimal), ["string"] = typeof(string), ["object"] = typeof(object),
    };

    /// <summary>The short name (List&lt;int&gt;, double).</summary>
    public string Name => GetTypeRepr(Type, true);
    public string FullName => GetTypeRepr(Type, false);
    public bool IsPrimitive => s_primitives.ContainsValue(Type);

    public static ParamType GenericFrom(Type genericDefinition, Type argument) => new ParamType(genericDefinition.MakeGenericType(argument));

    /// <summary>Primitives by their keyword, generics with their arguments in angle brackets.</summary>
    public static string GetTypeRepr(Type type, bool shortRepr = false)
    {
      foreach (var p in s_primitives)
        if (p.Value == type)
          return p.Key;
      string name = shortRepr ? type.Name : type.FullName ?? type.Name;
      if (!type.IsGenericType)
        return name;
      name = name.Substring(0, name.IndexOf('`'));
      return name + "<" + string.Join(", ", type.GetGenericArguments().Select(a => GetTypeRepr(a, shortRepr))) + ">";
    }

    public static bool TryGetPrimitiveType(string name, out ParamType paramType)
    {
      paramType = s_primitives.TryGetValue(name ?? string.Empty, out var type) ? new ParamType(type) : null;
      return paramType != null;
    }

    public static bool TryGetType(string name, out ParamType paramType) => TryGetType(Array.Empty<string>(), name, out paramType);

    /// <summary>A keyword, a full name, or a name under one of the namespaces, searched in the loaded assemblies.</summary>
    public static bool TryGetType(IEnumerable<string> namespaces, string name, out ParamType paramType)
    {
      if (TryGetPrimitiveType(name, out paramType))
        return true;
      foreach (var candidate in new[] { name }.Concat(namespaces.Select(ns => ns + "." + name)))
        foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
          if (assembly.GetType(candidate) is Type type)
          {
            paramType = new ParamType(type);
            return true;
          }
      paramType = null;
      return false;
    }
  }
}

namespace Rhino.Runtime.Code.Execution
{
  public partial class Param : ISerializable
  {
    [DataConstructor]
    protected Param() { }

    public Param(string name, Type valueType, bool isStrict) : this(name, valueType) { IsStrict = isStrict; }

    public Param(string name, ParamType paramType, bool isStrict) : this(name, paramType.Type, isStrict) { }

    public Param(Param param) : this(param.Name, param.ValueType.Type, param.IsStrict) { AutoDeclare = param.AutoDeclare; }

    public virtual void Read(IReader reader)
    {
      if (reader.TryReadString("name", out var name))
        Name = name;
      if (reader.TryReadString("type", out var typeName))
        ValueType = new ParamType(Type.GetType(typeName) ?? typeof(object));
      if (reader.TryReadBoolean("strict", out var isStrict))
        IsStrict = isStrict;
    }

    public virtual void Write(IWriter writer)
    {
      writer.WriteString("name", Name);
      writer.WriteString("type", ValueType?.Type.AssemblyQualifiedName);
      writer.WriteBoolean("strict", IsStrict);
    }
  }

  public enum ConvertDirection
  {
    Incoming,
    Outgoing,
  }

  /// <summary>A parameter a code's text declares (by name and type).</summary>
  public class ParamSpec
  {
    public string Name { get; }
    public ParamType Type { get; }
    /// <summary>The declared type, as a parameter names its own (Param.ValueType).</summary>
    public ParamType ValueType => Type;

    public ParamSpec(string name, ParamType type)
    {
      Name = name;
      Type = type;
    }
  }

  /// <summary>The parameters of one direction, in order.</summary>
  public class ParamSet<TParam> : IEnumerable<TParam> where TParam : Param
  {
    protected readonly List<TParam> m_params = new List<TParam>();

    public ConvertDirection Direction { get; }

    public ParamSet(ConvertDirection direction) { Direction = direction; }

    public ParamSet(IEnumerable<TParam> parameters, ConvertDirection direction) : this(direction)
    {
      if (parameters is not null)
        m_params.AddRange(parameters);
    }

    /// <summary>The parameter of the name; false when there is none.</summary>
    public bool TryGet(string name, out TParam param)
    {
      param = m_params.FirstOrDefault(p => p.Name == name);
      return param is not null;
    }

    public IEnumerator<TParam> GetEnumerator() => m_params.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }

  public class ParamCollection : IEnumerable<Param>
  {
    readonly List<Param> m_params = new List<Param>();

    public ParamCollection() { }

    public ParamCollection(IEnumerable<Param> parameters) { m_params.AddRange(parameters ?? Enumerable.Empty<Param>()); }

    public IEnumerator<Param> GetEnumerator() => m_params.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
