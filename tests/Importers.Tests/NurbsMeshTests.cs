/*
 * GetNurbsMesh must keep the caller's mesh, material and primitive list by reference; the
 * primitive added after the call appearing in the metadata shows the list is not copied.
 */
using System.Collections.Generic;
using glTFLoader.Schema;
using Import_glTF;
using Rhino.Geometry;
using Xunit;

namespace Importers.Tests
{
  public class NurbsMeshTests
  {
    [Fact]
    public void KeepsTheCallersMeshMaterialAndList()
    {
      var mesh = new Mesh();
      var material = new Material();
      var primitives = new List<MeshPrimitive> { new MeshPrimitive() };

      NurbsMesh nurbsMesh = NurbsMesh.GetNurbsMesh(mesh, material, primitives);
      primitives.Add(new MeshPrimitive());

      Assert.Same(mesh, nurbsMesh.Mesh);
      Assert.Same(material, nurbsMesh.Metadata.Material);
      Assert.Same(primitives, nurbsMesh.Metadata.Primitives);
      Assert.Equal(2, nurbsMesh.Metadata.Primitives.Count);
    }
  }
}
