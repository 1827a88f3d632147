// Stands in for the scripting runtime's code parameters: the named inputs and outputs a script declares.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Rhino.Runtime.Code.Execution
{
  public partial class Param
  {
    public string Name { get; protected set; }
    public ParamType ValueType { get; protected set; }
    /// <summary>Declared as a variable of the script.</summary>
    public bool AutoDeclare { get; set; } = true;
    /// <summary>Declared with its own type rather than object.</summary>
    public bool IsStrict { get; set; } = true;

    public Param(string name, Type valueType)
    {
      Name = name;
      ValueType = new ParamType(valueType);
    }

    public override string ToString() => Name;
  }

  public sealed class ParamSet : IEnumerable<Param>
  {
    readonly List<Param> m_params = new List<Param>();

    /// <summary>The code the parameters belong to, handed to Changed.</summary>
    internal Code Owner { get; set; }

    public event Action<Code> Changed;

    public void Add(Param param)
    {
      m_params.Add(param);
      Changed?.Invoke(Owner);
    }

    public void Add(IEnumerable<Param> parameters)
    {
      m_params.AddRange(parameters);
      Changed?.Invoke(Owner);
    }

    public void Set(IEnumerable<Param> parameters)
    {
      m_params.Clear();
      m_params.AddRange(parameters);
      Changed?.Invoke(Owner);
    }

    public IEnumerator<Param> GetEnumerator() => m_params.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
