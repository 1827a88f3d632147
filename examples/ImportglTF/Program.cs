/*
 * Builds a one-triangle mesh, a material and a two-item primitive list, wraps them through
 * NurbsMesh, and prints counts and ReferenceEquals checks, so any copy made along the way shows as
 * False.
 */
using System;
using System.Collections.Generic;
using glTFLoader.Schema;
using Import_glTF;
using Rhino.Geometry;

namespace ImportglTF
{
  /// <summary>
  /// Builds a one-triangle mesh, pairs it with a glTF material and two primitives, and shows that
  /// the pair keeps the very objects it was given.
  /// </summary>
  static class Program
  {
    static void Main()
    {
      // Vertices at the origin, one unit along X and one unit along Y, joined as face 0-1-2, so
      // the counts printed below should read 3 and 1.
      Mesh mesh = new Mesh();
      mesh.Vertices.Add(0.0, 0.0, 0.0);
      mesh.Vertices.Add(1.0, 0.0, 0.0);
      mesh.Vertices.Add(0.0, 1.0, 0.0);
      mesh.Faces.AddFace(0, 1, 2);

      Material material = new Material();
      List<MeshPrimitive> primitives = new List<MeshPrimitive> { new MeshPrimitive(), new MeshPrimitive() };

      NurbsMesh nurbsMesh = NurbsMesh.GetNurbsMesh(mesh, material, primitives);
      Console.WriteLine("mesh: " + nurbsMesh.Mesh.Vertices.Count + " vertices, " + nurbsMesh.Mesh.Faces.Count + " face; same mesh: " + ReferenceEquals(mesh, nurbsMesh.Mesh));
      Console.WriteLine("material kept: " + ReferenceEquals(material, nurbsMesh.Metadata.Material));
      Console.WriteLine("primitives: " + nurbsMesh.Metadata.Primitives.Count + "; same list: " + ReferenceEquals(primitives, nurbsMesh.Metadata.Primitives));

      // After this Add, the next line prints 3 if the metadata holds the caller's list itself and
      // 2 if it took a copy.
      primitives.Add(new MeshPrimitive());
      Console.WriteLine("after the caller adds a primitive: " + nurbsMesh.Metadata.Primitives.Count);

      // The check prints True only if the constructor keeps both nulls rather than filling in
      // defaults.
      NurbsMesh empty = new NurbsMesh(mesh, null, null);
      Console.WriteLine("null material and list stay null: " + (empty.Metadata.Material == null && empty.Metadata.Primitives == null));
    }
  }
}
