// Stands in for the scripting runtime's JSON stream: objects read from and written to JSON text.
using System.Text.Json;

namespace Rhino.Runtime.Code.Serialization.Json
{
  public static class JsonStream
  {
    public static T Read<T>(string text, JsonSerializerOptions options) => JsonSerializer.Deserialize<T>(text, options);

    public static string Write<T>(T value, JsonSerializerOptions options) => JsonSerializer.Serialize(value, options);
  }
}
