// Stands in for the scripting runtime's language queries on sources (the source library itself is Execution.SourceLibrary, in Execution/CodeListLibraries.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Runtime.Code.Storage;

namespace Rhino.Runtime.Code.Languages
{
  public static class LanguageQueries
  {
    /// <summary>The language's own spec (its taxon and version).</summary>
    public static bool TryQuerySpecs(this ILanguage language, Template code, out LanguageSpec spec)
    {
      spec = language.Id;
      return true;
    }

    public static ILanguage OfIdentity(this LanguageRegistry registry, LanguageIdentity identity) =>
      registry.FirstOrDefault(l => l.Id.Taxon.Equals(identity.Taxon) && l.Id.Version == identity.Version);

    /// <summary>
    /// The spec of a source: by its uri's extension when asked to and it has one, else by a "#! spec" first line; Any when
    /// neither names a language.
    /// </summary>
    public static LanguageSpec QuerySpec(this LanguageRegistry registry, Template code, bool byUri = false)
    {
      if (byUri && code.Uri is not null && registry.SpecOfExtension(code.Uri.GetEndpointExt()) is { } byExtension)
        return byExtension;
      var first = (code.Text ?? string.Empty).Split('\n')[0].Trim();
      if (first.StartsWith("#!") && LanguageSpec.TryParse(first.Substring(2).Trim(), out var spec))
        return spec;
      return LanguageSpec.Any;
    }
  }
}
