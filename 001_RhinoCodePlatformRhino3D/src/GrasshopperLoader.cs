/*
 * Declares how Grasshopper 1 documents are recognized and started: binary and XML extensions plus
 * a text-content match all map to one shared language spec. It also exposes execution with a
 * visual editor and hands out Grasshopper1 instances and converters.
 */
using System.Collections.Generic;

using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Storage;

using GLang = Rhino.Runtime.Code.Languages.Language;

using RhinoCodePlatform.Rhino3D.Languages.GH1;

namespace RhinoCodePlatform.Rhino3D
{
  #region Grasshopper loader class

  internal static class GrasshopperLoader
  {
    #region constants

    /// <summary>
    /// Grasshopper specs
    /// </summary>
    static readonly LanguageSpec s_ghSpec =
      new ("*.gh1.grasshopper", "1");

    #endregion

    #region language initializers

    /// <summary>
    /// All three specifiers point to the same s_ghSpec. Besides the .gh and .ghx extensions, a file
    /// whose text contains the Root archive marker is also detected.
    /// </summary>
    public static IEnumerable<ILanguageSpecifier> Grasshopper1Specifiers { get; } =
      new ILanguageSpecifier[]
      {
        new StorageExtensionLanguageSpecifier("Grasshopper Binary (*.gh)", "gh", s_ghSpec),
        new StorageExtensionLanguageSpecifier("Grasshopper XML (*.ghx)", "ghx", s_ghSpec),
        new TextLineLanguageSpecifier(new System.Text.RegularExpressions.Regex("Archive name=\"Root\""),
          s_ghSpec, 2),
      };

    public static LanguageCapabilities Grasshopper1Capabilities { get; } =
      LanguageCapabilities.Execution.WithEditor(Rhino.Runtime.Code.Editing.EditorKind.Visual);

    #endregion

    public static ILanguage StartGrasshopper1Language(LanguageIdentity identity) =>
      new Grasshopper1(identity);

    /// <summary>
    /// Converters come straight from Grasshopper1, so this loader adds none of its own.
    /// </summary>
    public static IEnumerable<IParamValueConverter> GetConverters() =>
      Grasshopper1.GetConverters();
  }

  #endregion
}
