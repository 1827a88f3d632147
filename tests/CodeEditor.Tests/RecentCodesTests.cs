/*
 * Registers Markdown codes backed by real temporary files in a RecentCodesRegistry, then checks
 * its listing: newest first, a code registered again is moved ahead and not repeated, the deleted
 * file and the .txt file are left out, and MaxFiles caps the count.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using RhinoCodeEditor;
using RhinoCodeEditor.Editor.Properties;
using RhinoCodeEditor.Markdown;
using Xunit;

namespace CodeEditor.Tests
{
  public class RecentCodesTests
  {
    static MarkdownCode CodeAt(string path)
    {
      // The file has to exist, because a code whose file has gone is dropped from the listing, as
      // c is after its deletion.
      File.WriteAllText(path, "text");
      var code = new MarkdownLanguage().CreateCode();
      code.Uri = new Uri(path);
      code.Title = Path.GetFileName(path);
      return code;
    }

    [Fact]
    public void RecentCodesAreNewestFirstWithoutMissingOrUnknownOnesAndAtMostMaxFiles()
    {
      // Activate registers the Markdown language, as StorageTests shows.
      RhinoCodeEto.Activate();
      var dir = Path.Combine(Path.GetTempPath(), "rce-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(dir);
      var a = CodeAt(Path.Combine(dir, "a.md"));
      var b = CodeAt(Path.Combine(dir, "b.md"));
      var c = CodeAt(Path.Combine(dir, "c.md"));
      var text = CodeAt(Path.Combine(dir, "d.txt"));
      var recent = new RecentCodesRegistry();

      foreach (var code in new[] { a, b, c, text, a })
      {
        recent.Register(code);
        // The pause keeps the registrations apart in time, so that newest first gives one definite
        // order.
        Thread.Sleep(20);
      }
      File.Delete(c.Uri.LocalPath);

      Assert.Equal(new[] { "a.md", "b.md" }, recent.Select(r => r.Title));
      recent.MaxFiles = 1;
      // With MaxFiles set to 1, only the newest entry, the second registration of a, is kept.
      Assert.Equal(new[] { "a.md" }, recent.Select(r => r.Title));
    }
  }
}
