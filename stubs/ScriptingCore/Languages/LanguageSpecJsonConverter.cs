// Stands in for the scripting runtime's JSON form of a language spec: its text ("taxon@version").
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Rhino.Runtime.Code.Languages
{
  public sealed class LanguageSpecJsonConverter : JsonConverter<LanguageSpec>
  {
    public override LanguageSpec Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
      var text = reader.GetString() ?? string.Empty;
      var at = text.IndexOf('@');
      return at < 0 ? new LanguageSpec(text) : new LanguageSpec(text.Substring(0, at), text.Substring(at + 1));
    }

    public override void Write(Utf8JsonWriter writer, LanguageSpec value, JsonSerializerOptions options) => writer.WriteStringValue(value.ToString());
  }
}
