/*
 * Exercises the shrink-wrap service and the Volume type: wrapping meshes and point clouds, how
 * offset, polygon optimization and edge length shape the result, faces passing through FloatMesh,
 * transform ordering, null operands to booleans and cancellation. Box builds axis-aligned cube
 * meshes, Parameters supplies shared settings and Pieces counts connected face groups so joins can
 * be checked. The static constructor starts the host session once, before any test touches
 * geometry or the plug-in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Rhino.Geometry;
using Xunit;

namespace ShrinkWrap.Tests
{
  // The service the plug-in hands out, and the rules the volume code rests on.
  public class VolumeTests
  {
    static VolumeTests()
    {
      HostSession.Start();
    }

    static Mesh Box(double x, double size)
    {
      var mesh = new Mesh();
      for (int i = 0; i < 8; i++)
        mesh.Vertices.Add(x + (i & 1) * size, ((i >> 1) & 1) * size, ((i >> 2) & 1) * size);
      foreach (var f in new[] { new[] { 0, 2, 3, 1 }, new[] { 4, 5, 7, 6 }, new[] { 0, 1, 5, 4 }, new[] { 2, 6, 7, 3 }, new[] { 0, 4, 6, 2 }, new[] { 1, 3, 7, 5 } })
        mesh.Faces.AddFace(f[0], f[1], f[2], f[3]);
      return mesh;
    }

    static IShrinkWrapService Service()
    {
      return (IShrinkWrapService)ShrinkWrapPlugin.Instance.GetPlugInObject();
    }

    static ShrinkWrapParameters Parameters(int polygonOptimization = 0) => new ShrinkWrapParameters
    {
      TargetEdgeLength = 0.5,
      Offset = 0.5,
      SmoothingIterations = 1,
      PolygonOptimization = polygonOptimization,
      FillHolesInInputObjects = true
    };

    // Mesh faces joined by shared vertices, counted as separate pieces.
    static int Pieces(Mesh mesh)
    {
      var parent = Enumerable.Range(0, mesh.Vertices.Count).ToArray();
      // Find follows parents to the root and rewrites each parent on the way back, so later
      // lookups stay short.
      int Find(int v) => parent[v] == v ? v : parent[v] = Find(parent[v]);
      foreach (var f in mesh.Faces)
      {
        // Every corner joins the root of A; for a triangle D repeats C, so the third union changes
        // nothing.
        parent[Find(f.B)] = Find(f.A);
        parent[Find(f.C)] = Find(f.A);
        parent[Find(f.D)] = Find(f.A);
      }
      // Only roots of each face's A are counted, so vertices no face uses are ignored and the
      // result is the number of face groups linked through shared vertices.
      return mesh.Faces.SelectMany(f => new[] { f.A }).Select(Find).Distinct().Count();
    }

    [Fact]
    public void TheServiceWrapsAMeshGrownByTheOffset()
    {
      var mesh = Service().ShrinkWrap(Box(0, 10), Parameters());

      Assert.True(mesh.IsClosed);
      var box = mesh.GetBoundingBox(true);
      // With an offset of 0.5, the box from 0 to 10 should grow to about -0.5 and 10.5.
      Assert.InRange(box.Min.X, -0.6, -0.4);
      Assert.InRange(box.Max.X, 10.4, 10.6);
    }

    [Fact]
    public void TheServiceWrapsAPointCloudWhereItLies()
    {
      var cloud = new PointCloud(Enumerable.Range(0, 100).Select(i =>
      {
        // z runs from 0.99 down to -0.99 in even steps while t turns by a fixed angle, spreading
        // the 100 points over a sphere of radius 4 centred at x = 20.
        double z = 1 - 2 * (i + 0.5) / 100, r = Math.Sqrt(1 - z * z), t = i * Math.PI * (3 - Math.Sqrt(5));
        return new Point3d(20 + 4 * r * Math.Cos(t), 4 * r * Math.Sin(t), 4 * z);
      }));

      var mesh = Service().ShrinkWrap(cloud, Parameters());

      Assert.True(mesh.IsClosed);
      Assert.InRange(mesh.GetBoundingBox(true).Center.X, 19.8, 20.2);
    }

    [Fact]
    public void ASecondWrapOnTheSameServiceLandsWhereItsInputLies()
    {
      var service = Service();
      service.ShrinkWrap(new[] { Box(100, 10) }, Parameters());

      // The first wrap lay around x = 100 to 110; this one must not carry that position over and
      // should centre on its own box at x = 5.
      var mesh = service.ShrinkWrap(Box(0, 10), Parameters());

      Assert.InRange(mesh.GetBoundingBox(true).Center.X, 4.8, 5.2);
    }

    // adaptivity = polygon optimization x 0.002: 100 % merges the flat sides' polygons.
    [Fact]
    public void PolygonOptimizationMergesPolygons()
    {
      var uniform = Service().ShrinkWrap(Box(0, 10), Parameters(0));
      var optimized = Service().ShrinkWrap(Box(0, 10), Parameters(100));

      Assert.True(optimized.Faces.Count < uniform.Faces.Count / 2);
    }

    // Sphere radius = round(edge length x 1.6, 5): with edge 1, two points 2.4 apart join, 4 apart don't.
    [Theory]
    [InlineData(2.4, 1)]
    [InlineData(4.0, 2)]
    public void PointsJoinWithinTwiceTheirRadius(double distance, int pieces)
    {
      var cloud = new PointCloud(new[] { new Point3d(0, 0, 0), new Point3d(distance, 0, 0) });
      // Only the edge length is set; every other parameter keeps its default.
      var parameters = new ShrinkWrapParameters { TargetEdgeLength = 1 };

      var mesh = Service().ShrinkWrap(cloud, parameters);

      Assert.Equal(pieces, Pieces(mesh));
    }

    // A triangle crosses to native code with C repeated and comes back with InvalidIndex fourth.
    [Fact]
    public void TrianglesComeBackAsTriangles()
    {
      var tetra = new Mesh();
      tetra.Vertices.Add(0, 0, 0);
      tetra.Vertices.Add(1, 0, 0);
      tetra.Vertices.Add(0, 1, 0);
      tetra.Vertices.Add(0, 0, 1);
      tetra.Faces.AddFace(0, 2, 1);
      tetra.Faces.AddFace(0, 1, 3);
      tetra.Faces.AddFace(1, 2, 3);
      tetra.Faces.AddFace(0, 3, 2);

      // FloatMesh is disposed when the block ends; the mesh it returns must keep four triangles
      // and an outward solid orientation.
      using (var floatMesh = new FloatMesh(tetra, 1.0))
      {
        var mesh = floatMesh.ToMesh();

        Assert.Equal(4, mesh.Faces.Count);
        Assert.True(mesh.Faces.All(f => f.IsTriangle));
        Assert.Equal(1, mesh.SolidOrientation());
      }
    }

    [Theory]
    [InlineData(true, 3)]
    [InlineData(false, 12)]
    public void ToDoubleArrayPutsTheTranslationByOrder(bool rowDominant, int index)
    {
      var xform = Transform.Identity;
      xform.M03 = 7;

      // M03 is row 0, column 3: row order places it at 0 × 4 + 3 = 3, column order at 3 × 4 + 0 =
      // 12.
      Assert.Equal(7, xform.ToDoubleArray(rowDominant)[index]);
    }

    // The volume's transform goes to native code in column order; a translation must move it.
    [Fact]
    public void VolumeTransformMovesTheVolume()
    {
      var xform = Transform.Identity;
      xform.M03 = 5;
      var volume = Volume.CreateFromMesh(Box(0, 4), 0.5, 3, 3);

      Assert.True(volume.Transform(xform));

      // The box spans 0 to 4 in X, so a shift of 5 should bring the mesh's minimum close to 5.
      Assert.InRange(volume.ToMesh(0).GetBoundingBox(true).Min.X, 4.9, 5.1);
    }

    /// <summary>
    /// Maps each test data name to an instance or static boolean call, so one theory can run all
    /// six with a null second operand.
    /// </summary>
    static readonly Dictionary<string, Func<Volume, Volume, object>> s_booleans = new Dictionary<string, Func<Volume, Volume, object>>
    {
      ["BooleanUnion"] = (a, b) => a.BooleanUnion(b),
      ["BooleanDifference"] = (a, b) => a.BooleanDifference(b),
      ["BooleanIntersection"] = (a, b) => a.BooleanIntersection(b),
      ["CreateFromBooleanUnion"] = (a, b) => Volume.CreateFromBooleanUnion(a, b),
      ["CreateFromBooleanDifference"] = (a, b) => Volume.CreateFromBooleanDifference(a, b),
      ["CreateFromBooleanIntersection"] = (a, b) => Volume.CreateFromBooleanIntersection(a, b),
    };

    [Theory]
    [InlineData("BooleanUnion")]
    [InlineData("BooleanDifference")]
    [InlineData("BooleanIntersection")]
    [InlineData("CreateFromBooleanUnion")]
    [InlineData("CreateFromBooleanDifference")]
    [InlineData("CreateFromBooleanIntersection")]
    public void BooleansRefuseANullVolume(string boolean)
    {
      using (var volume = new Volume())
        Assert.Throws<ArgumentNullException>(() => s_booleans[boolean](volume, null));
    }

    [Fact]
    public void ACancelledTokenInterruptsTheConversion()
    {
      var cancel = new CancellationTokenSource();
      cancel.Cancel();

      // The token is cancelled before the conversion starts, and the call must return null rather
      // than a volume or an exception.
      Assert.Null(Volume.CreateFromMesh(Box(0, 10), 0.5, 3, 3, Volume.MeshToVolumeFlags.None, cancel.Token));
    }
  }
}
