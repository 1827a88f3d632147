// Stands in for the scripting runtime's context parameter conversion: a converter per named value, applied under the context's convert policy.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Runtime.Code.Languages;

namespace Rhino.Runtime.Code.Execution
{
  [Flags]
  public enum ConvertPolicy
  {
    None = 0,
    CastOrParse = 1,
    MarshDataStructures = 2,
    /// <summary>The names a script component gives the two policies it picks between (values marshalled to data structures, or cast as objects).</summary>
    Structs = CastOrParse | MarshDataStructures,
    Objects = CastOrParse,
  }

  public sealed partial class ContextParams
  {
    readonly Dictionary<string, IParamValueConverter> m_converters = new Dictionary<string, IParamValueConverter>();

    public ContextParams(ConvertDirection direction = ConvertDirection.Incoming)
    {
      Direction = direction;
    }

    public ConvertDirection Direction { get; }

    public ConvertPolicy ConvertPolicy { get; set; } = ConvertPolicy.CastOrParse;

    /// <summary>Declares the named value (null until set).</summary>
    public void Set(string name) => Set(name, null, true, false);

    public void Set<T>(string name, T value) => Set(name, (object)value, true, true);

    public void Set(Param param, object value, bool shared = false, bool outputToScope = false) => Set(param.Name, value, true, true);

    public bool TryGet(Param param, out object value) => TryGet(param.Name, out value);

    public void SetConverter(string name, IParamValueConverter converter) => m_converters[name] = converter;

    /// <summary>Sets the converter of a declared value; false when the name is not declared or the converter is null.</summary>
    public bool TrySetConverter(string name, IParamValueConverter converter)
    {
      if (converter is null || !m_values.ContainsKey(name))
        return false;
      m_converters[name] = converter;
      return true;
    }

    /// <summary>Clears every value, keeping the names and their converters.</summary>
    public void ResetValues()
    {
      foreach (var name in m_values.Keys.ToArray())
        m_values[name] = null;
    }

    /// <summary>Passes each value with a converter through it (in this params' direction); values it can't cast stay as they are.</summary>
    public void ConvertAndMarsh(ILanguage language)
    {
      if (ConvertPolicy == ConvertPolicy.None)
        return;
      foreach (var pair in m_converters)
        if (m_values.TryGetValue(pair.Key, out var value) && pair.Value.Cast(Direction, value, out var target))
          m_values[pair.Key] = target;
    }
  }
}
