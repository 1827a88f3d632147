/*
 * Starts the Markdown language by wrapping the given identity in a new Markdown object; no state
 * is kept between calls.
 */
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Storage;

using RhinoCodePlatform.Rhino3D.Languages.Markdown;

using GLang = Rhino.Runtime.Code.Languages.Language;

namespace RhinoCodePlatform.Rhino3D
{
  #region markdown loader class

  internal static class MarkdownLoader
  {
    #region constants

    #endregion

    #region language initializers

    public static ILanguage StartMarkdownLanguage(LanguageIdentity identity) =>
      new Markdown(identity);

    #endregion
  }

  #endregion
}
