// Stands in for the glTF schema's glTFLoader.Schema.Material (callers so far only name the type).
namespace glTFLoader.Schema
{
  public class Material
  {
  }
}
