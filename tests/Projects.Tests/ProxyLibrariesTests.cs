/*
 * Checks that proxy library lists convert library paths relative to a project file and back again.
 * A library under the project's folder becomes relative, one elsewhere stays absolute, and
 * converting back restores both original uris as stored libraries.
 */
using System;
using System.IO;
using System.Linq;
using Rhino.Runtime.Code.Languages;
using RhinoCodePlatform.Projects;
using RhinoCodePlatform.Projects.Proxies;
using Xunit;

namespace Projects.Tests
{
  public class ProxyLibrariesTests
  {
    /// <summary>
    /// Exposes the base constructor so the test can build a list from any libraries.
    /// </summary>
    sealed class Libraries : Rhino3DProjectProxyLibraries
    {
      public Libraries(params ILanguageLibrary[] libraries) : base(libraries) { }
    }

    [Fact]
    public void LibrariesUnderTheProjectGoRelativeAndBackWhileOthersStayAbsolute()
    {
      string root = Path.Combine(Path.GetTempPath(), "proj-" + Guid.NewGuid());
      var project = new Uri(Path.Combine(root, "Tools.rhproj"));
      // The trailing slash marks a folder, and the relative form keeps it as "libs/shapes/".
      var inside = new Uri(Path.Combine(root, "libs", "shapes") + "/");
      var outside = new Uri(Path.Combine(Path.GetTempPath(), "shared-" + Guid.NewGuid()) + "/");
      var csharp = new ProxyCSharp();
      var libraries = new Libraries(csharp.CreateLibrary(inside), new ProxyPython3().CreateLibrary(outside));

      var relative = libraries.ToRelative(project);
      // Sorting by length puts the short relative base before the absolute one, whatever order the
      // list holds them in.
      Assert.Equal(new[] { "libs/shapes/", outside.ToString() }, relative.Select(l => l.Base.ToString()).OrderBy(b => b.Length));
      Assert.False(relative.First(l => l.LanguageSpec.Equals(LanguageSpec.CSharp)).Base.IsAbsoluteUri);

      var absolute = relative.ToAbsolute(project);
      // Both sides are sorted by their text, since the conversion is not checked for keeping
      // order.
      Assert.Equal(new[] { inside, outside }.OrderBy(u => u.ToString()), absolute.Select(l => l.Base).OrderBy(u => u.ToString()));
      Assert.All(absolute.GetLanguageLibraries(), l => Assert.IsAssignableFrom<LanguageStoredLibrary>(l));
    }
  }
}
