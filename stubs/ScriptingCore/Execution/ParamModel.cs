// Stands in for the scripting runtime's parameter model: typed and copied parameters that read and write themselves, parameter specs, sets and collections.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rhino.Runtime.Code.Serialization;

namespace Rhino.Runtime.Code
{
  /// <summary>The value type of a parameter.</summary>
  public sealed class ParamType
  {
    public static ParamType Any { get; } = new ParamType(typeof(object));

    public Type Type { get; }

    public ParamType(Type type) { Type = type; }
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

    public Param(Param param) : this(param.Name, param.ValueType, param.IsStrict) { AutoDeclare = param.AutoDeclare; }

    public virtual void Read(IReader reader)
    {
      if (reader.TryReadString("name", out var name))
        Name = name;
      if (reader.TryReadString("type", out var typeName))
        ValueType = Type.GetType(typeName) ?? typeof(object);
      if (reader.TryReadBoolean("strict", out var isStrict))
        IsStrict = isStrict;
    }

    public virtual void Write(IWriter writer)
    {
      writer.WriteString("name", Name);
      writer.WriteString("type", ValueType?.AssemblyQualifiedName);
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
