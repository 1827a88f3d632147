/*
 * Runs the ShrinkWrap plug-in's commands through HostSession, feeding each one its command-line
 * answers as lines of input, and checks the meshes it adds. Each test clears the document, then
 * imports OBJ boxes or sphere points as inputs. MadeMeshes skips the 8-vertex boxes, so only
 * command results are counted.
 */
using System.Linq;
using Rhino.Commands;
using Rhino.Geometry;
using Xunit;

namespace ShrinkWrap.Tests
{
  // The plug-in's commands typed on the start program's command line.
  public class CommandTests
  {
    [Fact]
    public void ScriptedShrinkWrapAddsOneClosedMeshAndPrintsItsCounts()
    {
      HostSession.Clear();
      var box = HostSession.Import(HostSession.Box(0, 0, 0, 10));
      // The box is selected beforehand, so the scripted run's input holds only options, and the
      // final empty line ends them.
      HostSession.Doc.Objects.Select(HostSession.Doc.Objects.First().Id);

      var rc = HostSession.Run("-ShrinkWrap", "Resolution=1\nSmooth=1\nDeleteInput=On\n\n", out var output);

      Assert.Equal(Result.Success, rc);
      var mesh = Assert.Single(HostSession.MadeMeshes());
      Assert.True(mesh.IsClosed);
      // DeleteInput=On removes the box, leaving the made mesh as the only object.
      Assert.Equal(1, HostSession.Doc.Objects.Count);
      Assert.Contains($"ShrinkWrap {mesh.Vertices.Count} vertices, {mesh.Faces.Count} faces", output);
    }

    [Theory]
    [InlineData("OK", 1)]
    [InlineData("Cancel", 0)]
    public void InteractiveShrinkWrapAddsTheMeshOnlyOnOk(string button, int meshesAdded)
    {
      HostSession.Clear();
      var box = HostSession.Import(HostSession.Box(0, 0, 0, 10));

      // The box's serial number picks it, an empty line ends the selection, and OK or Cancel
      // answers the dialog.
      HostSession.Run("ShrinkWrap", $"{box[0]}\n\n{button}\n", out var output);

      Assert.Equal(meshesAdded, HostSession.MadeMeshes().Count);
      // All on an empty list is true, so in the Cancel case this check passes with no meshes.
      Assert.True(HostSession.MadeMeshes().All(m => m.IsClosed));
    }

    // Two overlapping boxes, (0..10) and (5..15) on each axis; the boolean's result is one mesh.
    [Theory]
    // At (10, 10, 10), the first box's corner, only the intersection has a corner.
    [InlineData("TestVDBBooleanUnion", true, 0, 15, false)]
    [InlineData("TestVDBBooleanIntersection", false, 5, 10, true)]
    [InlineData("TestVDBBooleanDifference", false, 0, 10, false)]
    [InlineData("TestVolumeBooleanUnion", true, 0, 15, false)]
    [InlineData("TestVolumeBooleanIntersection", false, 5, 10, true)]
    [InlineData("TestVolumeBooleanDifference", false, 0, 10, false)]
    public void BooleanTestCommandsCombineTwoMeshes(string command, bool pickBothAtOnce, double min, double max, bool cornerAt10)
    {
      HostSession.Clear();
      var a = HostSession.Import(HostSession.Box(0, 0, 0, 10))[0];
      var b = HostSession.Import(HostSession.Box(5, 5, 5, 10))[0];
      // Union commands take both boxes in one selection; intersection and difference ask for the
      // first box and then the second, one line each.
      var picks = pickBothAtOnce ? $"{a} {b}\n" : $"{a}\n{b}\n";

      var rc = HostSession.Run(command, picks + "VoxelSize=1\n\n", out var output);

      Assert.Equal(Result.Success, rc);
      var mesh = Assert.Single(HostSession.MadeMeshes());
      var box = mesh.GetBoundingBox(true);
      Assert.True(mesh.IsClosed);
      // Union spans 0..15, intersection 5..10, and difference, the first box minus the second,
      // keeps min X 0 and max Z 10. Each is checked within 0.1.
      Assert.InRange(box.Min.X, min - 0.1, min + 0.1);
      Assert.InRange(box.Max.Z, max - 0.1, max + 0.1);
      var corner = new Point3d(10, 10, 10);
      // Only the intersection has a vertex within 0.5 of (10, 10, 10). That point is inside the
      // union and is cut away by the difference, whose notch corner is at (5, 5, 5).
      Assert.Equal(cornerAt10, mesh.Vertices.Any(v => (v - corner).Length < 0.5));
    }

    [Theory]
    [InlineData("TestVDBRemesh")]
    [InlineData("TestVolumeRemesh")]
    public void RemeshTestCommandsRemeshThroughAVolume(string command)
    {
      HostSession.Clear();
      var a = HostSession.Import(HostSession.Box(0, 0, 0, 10))[0];

      // The object is picked, an empty line ends the selection, and VoxelSize is set; the remesh
      // must keep the box's max Y of 10.
      var rc = HostSession.Run(command, $"{a}\n\nVoxelSize=1\n\n", out var output);

      Assert.Equal(Result.Success, rc);
      var mesh = Assert.Single(HostSession.MadeMeshes());
      Assert.True(mesh.IsClosed);
      Assert.InRange(mesh.GetBoundingBox(true).Max.Y, 9.9, 10.1);
    }

    [Theory]
    [InlineData("TestVDBPoints", true)]
    [InlineData("TestVolumePoints", false)]
    public void PointTestCommandsWrapPoints(string command, bool pointObjects)
    {
      HostSession.Clear();
      // 60 points on a sphere of radius 5 around (20, 0, 0). TestVDBPoints gets them as point
      // objects, TestVolumePoints as the same vertices without the point element.
      var points = HostSession.Import(HostSession.Sphere(60, pointObjects));

      var rc = HostSession.Run(command, string.Join(" ", points) + "\n\nVoxelSize=0.5\n\n", out var output);

      Assert.Equal(Result.Success, rc);
      var mesh = Assert.Single(HostSession.MadeMeshes());
      Assert.True(mesh.IsClosed);
      // The wrapped mesh must be closed and centred within 1 of x = 20.
      Assert.InRange(mesh.GetBoundingBox(true).Center.X, 19, 21);
    }

    [Fact]
    public void TestShrinkWrapMacStoresTheToggle()
    {
      // Answering Mac must leave the plug-in setting MacMode true; the test does not reset it
      // afterwards.
      var rc = HostSession.Run("TestShrinkWrapMac", "Mac\n", out var output);

      Assert.Equal(Result.Success, rc);
      Assert.True(ShrinkWrapPlugin.Instance.Settings.GetBool("MacMode", false));
    }
  }
}
