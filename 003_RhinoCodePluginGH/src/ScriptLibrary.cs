/*
 * Grasshopper-side script library whose entries are created as this plugin's Script type. Static
 * methods write the library to a GH_IO archive and read it back, storing the language spec and
 * then the scripts through the ArchiveExtensions array format.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using GH_IO.Serialization;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;

using RhinoCodePluginGH.Extensions;

using RhinoCodePlatform.GH;

namespace RhinoCodePluginGH
{
  public class ScriptLibrary : RhinoCodePlatform.GH.ScriptLibrary
  {
    public ScriptLibrary() : base()
    { }

    public ScriptLibrary(LanguageSpec langSpec) : base(langSpec)
    { }

    public ScriptLibrary(System.Uri basePath) : base(basePath)
    { }

    public ScriptLibrary(System.Uri basePath, ILanguage language) : base(basePath, language.Id.LanguageFamilySpec)
    { }

    public ScriptLibrary(ScriptLibrary scriptLibrary) : base(scriptLibrary.Base, scriptLibrary.LanguageSpec)
    {
      // The copy gets its own set, so adding or removing entries in one library does not change
      // the other.
      m_codes = new HashSet<SourceCode>(scriptLibrary.m_codes);
    }

    /// <summary>
    /// Scripts the library creates from a URI are of the plugin Script type, which is what
    /// WriteLibrary's Cast&lt;Script&gt; expects to find.
    /// </summary>
    protected override RhinoCodePlatform.GH.Script CreateScript(Uri uri)
    {
      return new Script(uri);
    }

    public static bool WriteLibrary(GH_IWriter writer, ScriptLibrary library)
    {
      writer.SetLanguageSpec("LanguageSpec", library.LanguageSpec);
      // Cast<Script> throws if any entry of the library is not a plugin Script.
      writer.SetScriptArray("library", library.Cast<Script>());
      return true;
    }

    public static bool ReadLibrary(GH_IReader reader, ref ScriptLibrary library)
    {
      // If the archive has no language spec, the library keeps the spec it already had, because
      // languageSpec is only assigned on success.
      LanguageSpec languageSpec = LanguageSpec.Any;
      if (reader.TryGetLanguageSpec("LanguageSpec", ref languageSpec))
      {
        library.LanguageSpec = languageSpec;
      };

      var itemCodes = new List<Script>();
      // Read scripts are added to the existing library contents without clearing it first, and the
      // method returns true even if no script list was found.
      if (reader.TryGetScriptArray("library", ref itemCodes))
      {
        foreach (var code in itemCodes)
        {
          library.Add(code);
        }
      }

      return true;
    }
  }
}
