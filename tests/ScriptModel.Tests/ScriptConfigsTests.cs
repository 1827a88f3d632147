using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using Rhino.Runtime.Code;
using RhinoCodePlatform.GH;
using Xunit;

namespace ScriptModel.Tests
{
  static class TestDirectory
  {
    // Runs before any test: ScriptConfigs fixes its file from the runtime's directory when first used, by whichever test.
    [ModuleInitializer]
    internal static void Set()
    {
      RhinoCode.Directory = Path.Combine(Path.GetTempPath(), "scriptmodel-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(RhinoCode.Directory);
      // A choice saved by an earlier session.
      File.WriteAllText(Path.Combine(RhinoCode.Directory, "component.json"), "{ \"$schema\": \"" + ScriptConfigsTests.Schema + "\", \"configs\": { \"closeEditorOnSave\": true } }");
    }
  }

  public class ScriptConfigsTests
  {
    internal const string Schema = "https://files.teltera.com/schemas/rhinocode/component.schema.v1.json";

    static bool WaitFor(Func<bool> condition)
    {
      // The condition runs once a try (a write must not run twice).
      var watch = Stopwatch.StartNew();
      do
      {
        if (condition())
          return true;
        Thread.Sleep(50);
      }
      while (watch.Elapsed < TimeSpan.FromSeconds(10));
      return false;
    }

    static void Write(string file, string text)
    {
      // The configs may be reading the file for the previous change: the write waits its turn.
      Assert.True(WaitFor(() => TryWrite(file, text)));
      // Give the change notice time to arrive (and be read) before the next write.
      Thread.Sleep(1500);
    }

    static bool TryWrite(string file, string text)
    {
      try
      {
        File.WriteAllText(file, text);
        return true;
      }
      catch (IOException)
      {
        return false;
      }
    }

    [Fact]
    public void ConfigsAreReadOnlyFromTheExactSchema()
    {
      var file = Path.Combine(RhinoCode.Directory, "component.json");

      // The first use reads the choices saved in component.json in the runtime's directory; Save writes the schema and configs there.
      Assert.True(ScriptConfigs.Current.CloseEditorOnSave);
      Assert.True(ScriptConfigs.Current.OpenConsoleOnEdit);
      Assert.True(File.Exists(file));
      ScriptConfigs.Save();
      var saved = File.ReadAllText(file);
      Assert.Contains($"\"$schema\": \"{Schema}\"", saved);
      Assert.Contains("\"closeEditorOnSave\": true", saved);

      // Another schema and an empty file leave the configs as they are.
      Write(file, "{ \"$schema\": \"" + Schema + "x\", \"configs\": { \"openConsoleOnEdit\": false } }");
      Write(file, string.Empty);
      Assert.True(ScriptConfigs.Current.OpenConsoleOnEdit);

      // The exact schema replaces them.
      Assert.True(WaitFor(() => TryWrite(file, "{ \"$schema\": \"" + Schema + "\", \"configs\": { \"openConsoleOnEdit\": false, \"defaultLanguage\": \"*.*.python@3\" } }")));
      Assert.True(WaitFor(() => !ScriptConfigs.Current.OpenConsoleOnEdit));
      Assert.False(ScriptConfigs.Current.CloseEditorOnSave);
      Assert.Equal("*.*.python@3", ScriptConfigs.Current.DefaultLanguage.ToString());
    }
  }
}
