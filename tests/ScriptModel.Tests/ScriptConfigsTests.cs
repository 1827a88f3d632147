using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Rhino.Runtime.Code;
using RhinoCodePlatform.GH;
using Xunit;

namespace ScriptModel.Tests
{
  public class ScriptConfigsTests
  {
    const string Schema = "https://files.teltera.com/schemas/rhinocode/component.schema.v1.json";

    static bool WaitFor(Func<bool> condition)
    {
      var watch = Stopwatch.StartNew();
      while (!condition() && watch.Elapsed < TimeSpan.FromSeconds(10))
        Thread.Sleep(50);
      return condition();
    }

    static void Write(string file, string text)
    {
      File.WriteAllText(file, text);
      // Give the change notice time to arrive (and be read) before the next write.
      Thread.Sleep(1500);
    }

    [Fact]
    public void ConfigsAreReadOnlyFromTheExactSchema()
    {
      var dir = Path.Combine(Path.GetTempPath(), "scriptconfigs-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(dir);
      RhinoCode.Directory = dir;
      var file = Path.Combine(dir, "component.json");

      // The first use creates an empty component.json in the runtime's directory; Save writes the schema and configs there.
      Assert.True(ScriptConfigs.Current.OpenConsoleOnEdit);
      Assert.True(File.Exists(file));
      ScriptConfigs.Current.CloseEditorOnSave = true;
      ScriptConfigs.Save();
      var saved = File.ReadAllText(file);
      Assert.Contains($"\"$schema\": \"{Schema}\"", saved);
      Assert.Contains("\"closeEditorOnSave\": true", saved);

      // Another schema and an empty file leave the configs as they are.
      Write(file, "{ \"$schema\": \"" + Schema + "x\", \"configs\": { \"openConsoleOnEdit\": false } }");
      Write(file, string.Empty);
      Assert.True(ScriptConfigs.Current.OpenConsoleOnEdit);

      // The exact schema replaces them.
      File.WriteAllText(file, "{ \"$schema\": \"" + Schema + "\", \"configs\": { \"openConsoleOnEdit\": false, \"defaultLanguage\": \"*.*.python@3\" } }");
      Assert.True(WaitFor(() => !ScriptConfigs.Current.OpenConsoleOnEdit));
      Assert.False(ScriptConfigs.Current.CloseEditorOnSave);
      Assert.Equal("*.*.python@3", ScriptConfigs.Current.DefaultLanguage.ToString());
    }
  }
}
