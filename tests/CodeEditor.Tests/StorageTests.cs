/*
 * Exercises RhinoCodeEto.Activate and the file storage site it registers. The first test expects
 * activation done twice to register the Markdown language only once, along with the HTTP site. It
 * then stores a Markdown file through the file site, loads it back, and lists the folder as a
 * library whose one entry carries the Markdown family spec. The second test expects a query on a
 * file to throw, a query on a missing path to give null, and an http URI to be reported absent,
 * with its load error wrapped together with that URI.
 */
using System;
using System.IO;
using System.Linq;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Storage;
using RhinoCodeEditor;
using RhinoCodeEditor.Markdown;
using RhinoCodeEditor.Storage;
using Xunit;

namespace CodeEditor.Tests
{
  public class StorageTests
  {
    static string NewFolder()
    {
      var dir = Path.Combine(Path.GetTempPath(), "rce-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(dir);
      return dir;
    }

    [Fact]
    public void ActivateRegistersSitesAndMarkdownOnceAndTheFileSiteStoresAndLoads()
    {
      RhinoCodeEto.Activate();
      // The second call checks that activation does not register anything again.
      RhinoCodeEto.Activate();

      Assert.Single(RhinoCode.Languages.OfType<MarkdownLanguage>());
      Assert.True(RhinoCode.StorageSites.Contains<HttpStorageSite>());

      var dir = NewFolder();
      var uri = new Uri(Path.Combine(dir, "notes.md"));
      // The URI of a temporary file is expected to be claimed by exactly one file storage site.
      var site = Assert.Single(RhinoCode.StorageSites.OfUri(uri).OfType<FileStorageSite>());

      site.Store(uri).Store(new StorageCharData("# Notes", null));
      Assert.True(site.Exists(uri));
      Assert.Equal("# Notes", StorageCharData.GetCharacters(site.Load(uri).Load().Data, null));

      // Querying a folder gives a directory library, whose entries are the files in that folder.
      var library = (FileStorageSite.SiteDirectoryLibrary)site.Query(new Uri(dir), LanguageSpec.Any);
      var entry = Assert.Single(library.GetEntries());
      Assert.Equal(uri, entry.Uri);
      Assert.Equal(MarkdownLanguage.MarkdownFamilySpec, entry.LanguageSpec);
    }

    [Fact]
    public void FileSiteQueriesFoldersOnlyAndWrapsLoadErrors()
    {
      RhinoCodeEto.Activate();
      var site = RhinoCode.StorageSites.OfUri(new Uri(Path.GetTempPath())).OfType<FileStorageSite>().Single();
      var file = Path.Combine(NewFolder(), "a.md");
      File.WriteAllText(file, "a");

      Assert.Throws<LibraryException>(() => site.Query(new Uri(file), LanguageSpec.Any));
      // A missing path gives null rather than an exception, unlike an existing file.
      Assert.Null(site.Query(new Uri(file + ".missing"), LanguageSpec.Any));
      Assert.False(site.Exists(new Uri("http://localhost/a.md")));
      // The file site rejects a non-file URI on load with a StorageSiteException that carries the
      // URI.
      var error = Assert.Throws<StorageSiteException>(() => site.Load(new Uri("http://localhost/a.md")));
      Assert.Equal(new Uri("http://localhost/a.md"), error.Uri);
    }
  }
}
