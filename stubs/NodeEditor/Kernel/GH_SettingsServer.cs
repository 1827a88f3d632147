// Stands in for the node editor's Grasshopper.Kernel.GH_SettingsServer: named values kept in a settings file of their own.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Grasshopper.Kernel
{
  public class GH_SettingsServer
  {
    readonly SortedDictionary<string, string> m_values = new SortedDictionary<string, string>();
    readonly string m_path;

    /// <summary>The folder the settings files are kept in.</summary>
    public static string SettingsFolder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Grasshopper");

    public GH_SettingsServer(string name)
    {
      // Settings are kept in a text file of name=value lines in this stub, unlike the node editor,
      // which keeps them in XML files.
      m_path = Path.Combine(SettingsFolder, name + ".txt");
      if (!File.Exists(m_path))
        return;
      foreach (var line in File.ReadAllLines(m_path))
      {
        int eq = line.IndexOf('=');
        if (eq > 0)
          m_values[line.Substring(0, eq)] = line.Substring(eq + 1);
      }
    }

    public int Count => m_values.Count;

    public string[] EntryNames() => m_values.Keys.ToArray();

    public void SetValue(string key, bool value = true) => m_values[key] = value.ToString();

    public void SetValue(string key, int value) => m_values[key] = value.ToString();

    public int GetValue(string key, int defaultValue) => m_values.TryGetValue(key, out var text) && int.TryParse(text, out var value) ? value : defaultValue;

    public void WritePersistentSettings()
    {
      Directory.CreateDirectory(SettingsFolder);
      File.WriteAllLines(m_path, m_values.Select(p => p.Key + "=" + p.Value));
    }
  }
}
