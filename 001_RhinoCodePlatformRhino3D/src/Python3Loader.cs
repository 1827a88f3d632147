/*
 * Starts the Python 3 language by creating a new TelteRaPython for each identity passed in; the
 * class keeps no state.
 */
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Storage;

using RhinoCodePlatform.Rhino3D.Languages.Python3;

using GLang = Rhino.Runtime.Code.Languages.Language;

namespace RhinoCodePlatform.Rhino3D
{
  #region Python loader class

  internal static class Python3Loader
  {
    #region language initializers

    public static ILanguage StartPython3Language(LanguageIdentity identity) =>
      new TelteRaPython(identity);

    #endregion
  }

  #endregion
}
