// Stands in for the host SDK's Rhino.Runtime.NamedParametersEventArgs: named values passed between native code and a callback.
using System;
using System.Collections.Generic;

namespace Rhino.Runtime
{
  public class NamedParametersEventArgs : EventArgs
  {
    readonly Dictionary<string, object> m_values = new Dictionary<string, object>();

    public void Set(string name, bool value) { m_values[name] = value; }
    public void Set(string name, string value) { m_values[name] = value; }
    public void Set(string name, int value) { m_values[name] = value; }

    public bool TryGetBool(string name, out bool value) { return TryGet(name, out value); }
    public bool TryGetString(string name, out string value) { return TryGet(name, out value); }
    public bool TryGetInt(string name, out int value) { return TryGet(name, out value); }

    bool TryGet<T>(string name, out T value)
    {
      if (m_values.TryGetValue(name, out var v) && v is T typed)
      {
        value = typed;
        return true;
      }
      value = default;
      return false;
    }
  }
}
