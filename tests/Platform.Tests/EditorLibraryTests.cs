/*
 * Walks the editor's reference libraries node by node, expanding each node before reading its
 * children. It then checks the reference link on the resulting card. The first library is expected
 * to be RhinoCommon, and the second to contain the Grasshopper kernel types.
 */
using System.Linq;
using Rhino.Runtime.Code.Editing;
using RhinoCodePlatform.Rhino3D;
using Xunit;

namespace Platform.Tests
{
  public class EditorLibraryTests
  {
    static EditorLibraryPath Child(EditorLibrary library, EditorLibraryPath path, string name)
    {
      // A path's children are listed only after Expand, so Expand must come before Paths is read.
      library.Expand(path);
      return path.Paths.Single(p => p.Name == name);
    }

    static EditorLibraryEntry Member(EditorLibrary library, string ns, string type, string member)
    {
      var typePath = Child(library, Child(library, library.Paths.Single(), ns), type);
      library.Expand(typePath);
      // First is used instead of Single because a name such as a constructor or an overloaded
      // method can have several entries.
      return typePath.Entries.First(e => e.Name == member);
    }

    // The host SDK's pages: lower-case full type name, then the member (a constructor by its type's name).
    [Theory]
    [InlineData("Subtract", "rhino.geometry.point3d/subtract?plain=true")]
    [InlineData("Point3d", "rhino.geometry.point3d/point3d?plain=true")]
    public void HostSdkMembersLinkToTheirPages(string member, string page)
    {
      var library = EditorLibraryLoader.GetEditorLibraries().First();

      Assert.Equal("RhinoCommon", library.Name);
      Assert.EndsWith("/" + page, Member(library, "Rhino.Geometry", "Point3d", member).Card.Reference);
    }

    // The node editor's pages: prefix, full name with dots as underscores, ".htm".
    [Fact]
    public void NodeEditorTypesLinkToTheirPages()
    {
      var library = EditorLibraryLoader.GetEditorLibraries().ElementAt(1);
      var type = Child(library, Child(library, library.Paths.Single(), "Grasshopper.Kernel"), "GH_Component");

      Assert.EndsWith("/T_Grasshopper_Kernel_GH_Component.htm", type.Card.Reference);
    }
  }
}
