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
    public void SetString(string key, string value) { m_values[key] = value; }

    public string GetString(string key, string defaultValue) { return Get(key, defaultValue); }

    /// <summary>False when the key is unset or was set to null.</summary>
    public bool TryGetString(string key, out string value)
    {
      value = Get<string>(key, null);
      return value is not null;
    }

    static readonly Dictionary<System.Guid, PersistentSettings> s_plugInSettings = new Dictionary<System.Guid, PersistentSettings>();

    /// <summary>The settings the host keeps for the plug-in of the id, for the session.</summary>
    public static PersistentSettings FromPlugInId(System.Guid plugInId)
    {
      if (!s_plugInSettings.TryGetValue(plugInId, out PersistentSettings settings))
        s_plugInSettings[plugInId] = settings = new PersistentSettings();
      return settings;
    }
  }
}
