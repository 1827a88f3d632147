/*
 * Keeps a set of Grasshopper scripts under a base URI and language spec, and creates a
 * Grasshopper1Script for each new URI. It stores or restores the whole library in a Grasshopper
 * archive under the keys LanguageSpec, Uri and library.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using GH_IO.Serialization;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Storage;

using RhinoCodePlatform.Rhino3D.GH;

namespace RhinoCodePlatform.Rhino3D.Languages
{
  public class Grasshopper1ScriptLibrary : ScriptLibrary
  {
    public Grasshopper1ScriptLibrary()
    {
    }

    public Grasshopper1ScriptLibrary(LanguageSpec langSpec) : base(langSpec)
    {
    }

    public Grasshopper1ScriptLibrary(Uri basePath) : base(basePath)
    {
    }

    public Grasshopper1ScriptLibrary(Uri basePath, ILanguage language) :
      base(basePath, language.Id.LanguageFamilySpec)
    {
    }

    public Grasshopper1ScriptLibrary(Grasshopper1ScriptLibrary scriptLibrary) :
      base(scriptLibrary.Base, scriptLibrary.LanguageSpec)
    {
      // The copy holds a new set with the same script objects, so adding to one library does not
      // change the other's set.
      m_codes = new HashSet<SourceCode>(scriptLibrary.m_codes);
    }

    protected override Script CreateScript(Uri uri)
    {
      return new Grasshopper1Script(uri);
    }

    #region Archive

    public static bool WriteLibrary(GH_IO.Serialization.GH_IWriter writer, Grasshopper1ScriptLibrary library)
    {
      writer.SetLanguageSpec("LanguageSpec", library.LanguageSpec);
      writer.SetString("Uri", library.Uri.ToString());
      writer.SetScriptArray("library", library.Cast<Grasshopper1Script>());
      return true;
    }

    public static bool ReadLibrary(GH_IO.Serialization.GH_IReader reader, ref Grasshopper1ScriptLibrary library)
    {
      // Each value replaces the library's current one only when its key is present. A Uri that
      // does not convert is ignored, the scripts read are added to those already held, and the
      // method always returns true.
      LanguageSpec languageSpec = LanguageSpec.Any;
      if (reader.TryGetLanguageSpec("LanguageSpec", ref languageSpec))
        library.LanguageSpec = languageSpec;

      string libraryUri = string.Empty;
      if (reader.TryGetString("Uri", ref libraryUri))
      {
        var uri = libraryUri.ToUri();
        if (uri != null)
          library.Uri = uri;
      }

      var scripts = new List<Grasshopper1Script>();
      if (reader.TryGetScriptArray("library", ref scripts))
      {
        foreach (Grasshopper1Script scr in scripts)
        {
          library.Add(scr);
        }
      }

      return true;
    }

    #endregion

  }
}
