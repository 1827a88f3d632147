/*
 * Registers plain text handling: files are matched by the shared plain-text extension specifiers
 * and flagged as non-executable. The identity's taxon family then decides which text language
 * class is created, with a generic text language as the fallback.
 */
using System.Collections.Generic;

using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Storage;

using RhinoCodePlatform.Rhino3D.Languages.Text;

using GLang = Rhino.Runtime.Code.Languages.Language;

namespace RhinoCodePlatform.Rhino3D
{
  #region text loader class

  internal static class TextLoader
  {
    #region constants

    #endregion

    #region language initializers

    public static IEnumerable<ILanguageSpecifier> TextSpecifiers =>
        StorageExtensionLanguageSpecifier.PlainTextSpecifiers;

    public static LanguageCapabilities TextCapabilities { get; } =
      LanguageCapabilities.NonExecutableText;

    public static ILanguage StartTextLanguage(LanguageIdentity identity)
    {
      // The match is an exact, case-sensitive string comparison, so "json" selects JsonLanguage
      // while "JSON" or any unlisted family falls through to TextLangauge.
      switch (identity.Taxon.Family)
      {
        case "ini": // Initialization file
          return new IniLanguage(identity);
        case "gitDotFile":
          return new GitDotFileLanguage(identity);
        case "yaml":
          return new YamlLanguage(identity);
        case "json":
          return new JsonLanguage(identity);
        case "text":
        default:
          return new TextLangauge(identity);
      }
    }

    #endregion
  }

  #endregion
}
