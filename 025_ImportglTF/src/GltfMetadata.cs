/*
 * Pairs one glTF material with a list of mesh primitives, so both travel together as a single
 * object.
 */
using glTFLoader.Schema;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Import_glTF
{
    public class GltfMetadata
    {
        public glTFLoader.Schema.Material Material { get; set; }
        public List<MeshPrimitive> Primitives { get; set; }

        public GltfMetadata(glTFLoader.Schema.Material gltfMaterial, List<MeshPrimitive> gltfMeshPrimitives)
        {
            Material = gltfMaterial;
            // The list reference is stored as given rather than copied, so the caller's later
            // changes appear here.
            Primitives = gltfMeshPrimitives;
        }
    }
}
