/*
 * Tests the cage morph, where MVC takes a reference cage and a deformed cage and MorphPoint maps a
 * point from one onto the other. Identical cages must leave a point where it is, and a translated
 * cage must move it by the same offset. A cage scaled differently on each axis must scale the
 * point the same way, both inside the cage and on its boundary.
 */
using MeshCageMorph;
using Rhino.Geometry;
using Xunit;

namespace HostSdk.Tests
{
  public class MeshCageMorphTests
  {
    // A closed box of six quads, outward faces, corners from (0,0,0) to size.
    static Mesh Box(double sx, double sy, double sz, Vector3d offset)
    {
      var mesh = new Mesh();
      // Bits 0, 1 and 2 of i choose x, y and z; for example, i = 5 (binary 101) gives (sx, 0, sz)
      // plus the offset.
      for (int i = 0; i < 8; i++)
        mesh.Vertices.Add(new Point3d((i & 1) * sx + offset.X, ((i >> 1) & 1) * sy + offset.Y, ((i >> 2) & 1) * sz + offset.Z));
      mesh.Faces.AddFace(0, 2, 3, 1);
      mesh.Faces.AddFace(4, 5, 7, 6);
      mesh.Faces.AddFace(0, 1, 5, 4);
      mesh.Faces.AddFace(2, 6, 7, 3);
      mesh.Faces.AddFace(0, 4, 6, 2);
      mesh.Faces.AddFace(1, 3, 7, 5);
      return mesh;
    }

    static void AssertNear(Point3d expected, Point3d actual)
    {
      Assert.Equal(expected.X, actual.X, 6);
      Assert.Equal(expected.Y, actual.Y, 6);
      Assert.Equal(expected.Z, actual.Z, 6);
    }

    [Fact]
    public void IdentityCageMapsPointToItselfAndMovedCageMovesIt()
    {
      var reference = Box(2, 2, 2, new Vector3d());
      var point = new Point3d(0.5, 1.2, 0.7);

      AssertNear(point, new MVC(reference, Box(2, 2, 2, new Vector3d())).MorphPoint(point));
      AssertNear(new Point3d(3.5, 1.2, -0.3), new MVC(reference, Box(2, 2, 2, new Vector3d(3, 0, -1))).MorphPoint(point));
    }

    [Theory]
    [InlineData(0.5, 1.2, 0.7)]  // inside: mean value weights
    [InlineData(0.5, 1.5, 0.0)]  // on a face: barycentric weights of that triangle
    public void ScaledCageScalesPoint(double x, double y, double z)
    {
      var morph = new MVC(Box(2, 2, 2, new Vector3d()), Box(4, 2, 6, new Vector3d()));
      // The 2x2x2 box becomes 4x2x6, so x is doubled and z is tripled. For example, (0.5, 1.2,
      // 0.7) should land at (1, 1.2, 2.1).
      AssertNear(new Point3d(2 * x, y, 3 * z), morph.MorphPoint(new Point3d(x, y, z)));
    }
  }
}
