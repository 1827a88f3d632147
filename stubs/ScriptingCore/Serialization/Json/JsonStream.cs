// Stands in for the scripting runtime's JSON stream: objects read from and written to JSON text.
using System.Text.Json;

namespace Rhino.Runtime.Code.Serialization.Json
{
  public static class JsonStream
  {
    public static T Read<T>(string text, JsonSerializerOptions options) => JsonSerializer.Deserialize<T>(text, options);

    public static string Write<T>(T value, JsonSerializerOptions options) => JsonSerializer.Serialize(value, options);

    /// <summary>A serializable object written as a JSON object of its keyed values.</summary>
    public static string Write<T>(T value) where T : ISerializable => JsonData.ToNode(value, typeof(T)).ToJsonString(new JsonSerializerOptions { WriteIndented = true });

    /// <summary>A serializable object made and read from a JSON object of its keyed values.</summary>
    public static T Read<T>(string text) where T : ISerializable => (T)JsonData.FromNode(System.Text.Json.Nodes.JsonNode.Parse(text), typeof(T));
  }
}
