// Stands in for the scripting runtime's registry of parameter value converters: converters registered by id, found by id or by a filter.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Runtime.Code.Execution
{
  public sealed class ParamConverterRegistry
  {
    readonly List<IParamValueConverter> m_converters = new List<IParamValueConverter>();

    /// <summary>Adds the converter; false when one of the same id is registered.</summary>
    public bool Register(IParamValueConverter converter)
    {
      if (converter is null || m_converters.Any(c => c.Id.Id == converter.Id.Id))
        return false;
      m_converters.Add(converter);
      return true;
    }

    public bool TryGetConverter(Guid id, out IParamValueConverter converter)
    {
      converter = m_converters.FirstOrDefault(c => c.Id.Id == id);
      return converter is not null;
    }

    public IEnumerable<IParamValueConverter> WherePasses(Func<IParamValueConverter, bool> filter) => m_converters.Where(filter).ToArray();
  }
}
