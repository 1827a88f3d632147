// Stands in for the scripting runtime's language spec written as text ("*.*.*", "python-3").
using System;

namespace Rhino.Runtime.Code.Languages
{
  public partial class LanguageSpec
  {
    public static implicit operator LanguageSpec(string spec) =>
      spec is null ? null : TryParse(spec, out var parsed) ? parsed : throw new FormatException($"Not a language spec: {spec}");
  }
}
