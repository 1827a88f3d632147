/*
 * Checks how FileStorageSiteFilter fills an Eto file dialog: a repeated filter appears once, each
 * extension gains a leading dot, a default outside the list is not added, and setting one filter
 * replaces the whole list.
 */
using System.Linq;
using Eto.Forms;
using EtoHeadless;
using Rhino.Runtime.Code.Storage;
using RhinoCodeEditor.Storage;
using Xunit;

namespace CodeEditor.Tests
{
  public class FileStorageSiteFilterTests
  {
    [Fact]
    public void FiltersTakeDottedExtensionsDropDuplicatesAndOfferADefaultOnlyWhenListed()
    {
      HeadlessPlatform.Initialize();
      var md = new StorageUriExtensionFilter("Markdown", new[] { "md" });
      var py = new StorageUriExtensionFilter("Python", new[] { "py", "py3" });
      var stale = new StorageUriExtensionFilter("Old", new[] { "old" });
      var dialog = new OpenFileDialog();

      // md is passed twice and stale is the default without being in the list, so the dialog is
      // expected to end with just Markdown and Python.
      FileStorageSiteFilter.SetFilters(dialog, new IStorageFilter[] { md, py, md }, stale);

      // Names are sorted before comparing, so the test does not depend on the order the filters
      // are added in.
      Assert.Equal(new[] { "Markdown", "Python" }, dialog.Filters.Select(f => f.Name).OrderBy(n => n));
      Assert.Equal(new[] { ".py", ".py3" }, dialog.Filters.Single(f => f.Name == "Python").Extensions);

      FileStorageSiteFilter.SetFilter(dialog, stale);
      Assert.Equal("Old", dialog.Filters.Single().Name);
    }
  }
}
