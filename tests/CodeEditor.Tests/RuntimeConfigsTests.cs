/*
 * Writes search paths for language specs into .pth files in a temporary folder with
 * RuntimeConfigs, then reads them back for one spec. The first test expects a second write for the
 * same spec to replace the first, empty entries to be kept, other languages and versions to be
 * skipped, and the versioned file to come before the unversioned one. The second checks the file
 * name built from a spec and the exceptions for an all-wildcard spec and a missing folder.
 */
using System;
using System.IO;
using System.Linq;
using Rhino.Runtime.Code.Languages;
using RhinoCodeEditor;
using Xunit;

namespace CodeEditor.Tests
{
  public class RuntimeConfigsTests
  {
    static string NewFolder()
    {
      var dir = Path.Combine(Path.GetTempPath(), "rce-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(dir);
      return dir;
    }

    [Fact]
    public void SearchPathsComeFromMatchingFilesMostSpecificFirst()
    {
      var root = NewFolder();
      RuntimeConfigs.SetSearchPaths(new LanguageSpec("*.*.python"), root, new[] { "/general" });
      RuntimeConfigs.SetSearchPaths(new LanguageSpec("*.*.python", "3"), root, new[] { "/old" });
      // This write goes to the same python-3.pth file as the one above, so "/old" is expected to
      // be gone.
      RuntimeConfigs.SetSearchPaths(new LanguageSpec("*.*.python", "3"), root, new[] { "/three", "" });
      RuntimeConfigs.SetSearchPaths(new LanguageSpec("*.*.python", "2"), root, new[] { "/two" });
      RuntimeConfigs.SetSearchPaths(new LanguageSpec("*.*.csharp"), root, new[] { "/cs" });
      // The content of this hand-written file is expected to be absent from the result.
      File.WriteAllText(Path.Combine(root, "python-x.pth"), "/unparsed");

      // Version 3.9 is expected to take python-3 first and then the unversioned python file, and
      // to skip the version 2 and C# files.
      var paths = RuntimeConfigs.GetSearchPaths(new LanguageSpec("*.*.python", "3.9"), root).Select(p => p.Path);

      Assert.True(File.Exists(Path.Combine(root, "python-3.pth")));
      Assert.Equal(new[] { "/three", "", "/general" }, paths);
    }

    [Fact]
    public void PathFileNamesSkipWildcardsAndAnAllWildcardSpecHasNone()
    {
      var root = NewFolder();
      RuntimeConfigs.SetSearchPaths(new LanguageSpec("a.*.b", "3.9"), root, new[] { "/p" });

      // The wildcard segment of "a.*.b" is dropped, and the version follows a dash: "a.b-3.9.pth".
      Assert.Equal(new[] { "a.b-3.9.pth" }, Directory.GetFiles(root).Select(Path.GetFileName));
      Assert.Throws<Exception>(() => RuntimeConfigs.SetSearchPaths(LanguageSpec.Any, root, new string[0]));
      Assert.Throws<DirectoryNotFoundException>(() => RuntimeConfigs.GetSearchPaths(LanguageSpec.Any, Path.Combine(root, "missing")).ToList());
    }
  }
}
