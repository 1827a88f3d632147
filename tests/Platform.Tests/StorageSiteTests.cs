using System;
using System.IO;
using Eto.Forms;
using EtoHeadless;
using Rhino.ApplicationSettings;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Storage;
using RhinoCodePlatform.Rhino3D.Storages;
using Xunit;

namespace Platform.Tests
{
  public class StorageSiteTests
  {
    public StorageSiteTests()
    {
      HeadlessPlatform.Initialize();
    }

    // The host files site finds a file named relative to one of the host's search paths and loads it from there.
    [Fact]
    public void HostFilesSiteLoadsFromASearchPath()
    {
      var folder = Path.Combine(Path.GetTempPath(), "h7-search-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(folder);
      File.WriteAllText(Path.Combine(folder, "script.py"), "print(1)");
      FileSettings.AddSearchPath(folder, -1);
      var site = new RhinoFilesStorageSite();

      var relative = new Uri("script.py", UriKind.Relative);
      Assert.True(site.Exists(relative));
      Assert.Equal(Path.Combine(folder, "script.py"), site.Load(relative).Uri.LocalPath);
      Assert.True(site.IsBaseOf(relative, out var baseUri));
      Assert.Equal(folder, baseUri.LocalPath.TrimEnd('/', '\\'));
      Assert.False(site.Exists(new Uri(Path.Combine(folder, "missing.py"))));
    }

    // Anything outside the search paths is refused, and the site opens no dialogs.
    [Fact]
    public void HostFilesSiteRefusesOtherPaths()
    {
      var site = new RhinoFilesStorageSite();
      var outside = new Uri(Path.Combine(Path.GetTempPath(), "h7-nowhere", "a.py"));

      Assert.False(site.Exists(outside));
      Assert.Throws<StorageException>(() => site.Load(outside));
      Assert.Throws<StorageException>(() => site.Query(outside, LanguageSpec.Any));
      Assert.False(site.CanOpen<Form>());
    }

    // The local drive site is registered once and offered for dialogs over Eto controls only.
    [Fact]
    public void LocalDriveSiteRegistersOnceForEtoParents()
    {
      RhinoCode.StorageSites.TryRegister(new EtoFileStorageSite());

      Assert.False(RhinoCode.StorageSites.TryRegister(new EtoFileStorageSite()));
      Assert.Single(RhinoCode.StorageSites.WhereCanOpen<Form>(), s => s is EtoFileStorageSite);
      Assert.DoesNotContain(RhinoCode.StorageSites.WhereCanOpen<string>(), s => s is EtoFileStorageSite);
    }

    // Dialog filters: the remembered one first when offered, duplicates collapse, non-extension filters are dropped.
    [Fact]
    public void DialogFiltersPutTheRememberedFirst()
    {
      var py = new StorageExtensionFilter("Python", "py");
      var cs = new StorageExtensionFilter("C#", "cs");
      var dialog = new OpenFileDialog();

      EtoFileStorageSiteFilter.SetFilters(dialog, new IStorageFilter[] { cs, py, cs, new OtherFilter() }, py);

      Assert.Equal(new[] { "Python", "C#" }, new[] { dialog.Filters[0].Name, dialog.Filters[1].Name });
      Assert.Equal(2, dialog.Filters.Count);
      Assert.Equal(new[] { ".py" }, dialog.Filters[0].Extensions);
    }

    sealed class OtherFilter : IStorageFilter
    {
      public string Description => "Other";
      public bool IsReadOnly => false;
    }
  }
}
