// Stands in for the host SDK's Rhino.PersistentSettings: named values a plug-in keeps (held for the host's session).
using System.Collections.Generic;

namespace Rhino
{
  public class PersistentSettings
  {
    readonly Dictionary<string, object> m_values = new Dictionary<string, object>();

    T Get<T>(string key, T defaultValue)
    {
      return m_values.TryGetValue(key, out object value) && value is T typed ? typed : defaultValue;
    }

    public bool GetBool(string key, bool defaultValue) { return Get(key, defaultValue); }
    public int GetInteger(string key, int defaultValue) { return Get(key, defaultValue); }
    public double GetDouble(string key, double defaultValue) { return Get(key, defaultValue); }

    public void SetBool(string key, bool value) { m_values[key] = value; }
    public void SetInteger(string key, int value) { m_values[key] = value; }
    public void SetDouble(string key, double value) { m_values[key] = value; }
  }
}
