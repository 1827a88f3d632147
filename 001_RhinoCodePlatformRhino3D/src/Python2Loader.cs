/*
 * Starts the Python 2 language by wrapping the given identity in a new TelteRaPython2 object;
 * nothing is cached here.
 */
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Storage;

using RhinoCodePlatform.Rhino3D.Languages.Python2;

using GLang = Rhino.Runtime.Code.Languages.Language;

namespace RhinoCodePlatform.Rhino3D
{
  #region Python2 loader class

  internal static class Python2Loader
  {
    #region constants

    #endregion

    #region language initializers

    public static ILanguage StartPython2Language(LanguageIdentity identity) =>
      new TelteRaPython2(identity);

    #endregion
  }

  #endregion
}
