// Stands in for the glTF schema's glTFLoader.Schema.MeshPrimitive (callers so far only name the type).
namespace glTFLoader.Schema
{
  public class MeshPrimitive
  {
  }
}
