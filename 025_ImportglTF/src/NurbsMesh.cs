/*
 * Bundles a Rhino mesh with glTF metadata built from a material and a primitive list; the static
 * factory only forwards to the constructor.
 */
using Rhino.Geometry;
using System.Collections.Generic;

namespace Import_glTF
{
    public class NurbsMesh
    {
        public Mesh Mesh { get; set; }
        public GltfMetadata Metadata { get; set; }

        public static NurbsMesh GetNurbsMesh(Mesh mesh, glTFLoader.Schema.Material gltfMaterial, List<glTFLoader.Schema.MeshPrimitive> gltfMeshPrimitives)
        {
            return new NurbsMesh(mesh, gltfMaterial, gltfMeshPrimitives);
        }

        public NurbsMesh(Mesh mesh, glTFLoader.Schema.Material gltfMaterial, List<glTFLoader.Schema.MeshPrimitive> gltfMeshPrimitives)
        {
            Mesh = mesh;
            // Each instance gets a new metadata object that keeps the passed material and list
            // references.
            Metadata = new GltfMetadata(gltfMaterial, gltfMeshPrimitives);
        }
    }
}
