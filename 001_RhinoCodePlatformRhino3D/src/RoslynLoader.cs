/*
 * Starts the C# language by wrapping the given identity in a new TelteRaCSharp object; each call
 * makes a fresh instance.
 */
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Storage;

using RhinoCodePlatform.Rhino3D.Languages.CSharp;

using GLang = Rhino.Runtime.Code.Languages.Language;

namespace RhinoCodePlatform.Rhino3D
{
  #region roslyn loader class

  internal static class RoslynLoader
  {
    #region constants

    #endregion

    #region language initializers

    public static ILanguage StartCSharpLanguage(LanguageIdentity identity) =>
      new TelteRaCSharp(identity);

    #endregion
  }

  #endregion
}
