/*
 * Keeps a collection of Grasshopper1Script objects and saves it through Grasshopper archive
 * readers and writers. Writing stores the language spec, the Uri text and the scripts under the
 * "library" chunk. Reading applies each of these only when present, so missing entries leave the
 * current values in place.
 */
using GH_IO.Serialization;

using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Storage;

using RhinoCodePlatform.GH;
using RhinoCodePlatform.GH.Context;
using RhinoCodePlatform.GH1;
using RhinoCodePlatform.GH1.IO;

using System;
using System.Collections.Generic;
using System.Linq;

namespace RhinoCodePlatform.Rhino3D.Languages.GH1;

public class Grasshopper1ScriptLibrary : ScriptLibrary
{
  private const string LIBRARY_CHUNK = "library";

  public Grasshopper1ScriptLibrary() : base() { }
  public Grasshopper1ScriptLibrary(LanguageSpec langSpec) : base(langSpec) { }
  public Grasshopper1ScriptLibrary(Uri basePath) : base(basePath) { }
  public Grasshopper1ScriptLibrary(Uri basePath, ILanguage language) : base(basePath, language) { }
  public Grasshopper1ScriptLibrary(Grasshopper1ScriptLibrary scriptLibrary) : base(scriptLibrary) { }

  #region Serialization

  /// <summary>
  /// Each script created for a URI is a Grasshopper1Script.
  /// </summary>
  protected override Script CreateScript(Uri uri)
  {
    return new Grasshopper1Script(uri);
  }

  public override bool WriteLibrary(GH_IWriter writer)
  {
    writer.SetLanguageSpec(nameof(LanguageSpec), LanguageSpec);
    writer.SetString(nameof(Uri), Uri.ToString());
    writer.SetScriptArray(LIBRARY_CHUNK, GetCodes().Cast<Grasshopper1Script>());
    return true;
  }

  /// <summary>
  /// This always returns true. The Uri is replaced only when the stored text converts to a non-null
  /// Uri, and the read scripts are added to any scripts already held.
  /// </summary>
  public override bool ReadLibrary(GH_IReader reader)
  {
    LanguageSpec langSpec = LanguageSpec.Any;
    if (reader.TryGetLanguageSpec(nameof(LanguageSpec), ref langSpec))
      LanguageSpec = langSpec;

    string uri_str = string.Empty;
    if (reader.TryGetString(nameof(Uri), ref uri_str))
    {
      var uri = uri_str.ToUri();
      if (uri is not null)
        Uri = uri;
    }

    var scripts = new List<Grasshopper1Script>();
    if (reader.TryGetScriptArray(LIBRARY_CHUNK, ref scripts))
    {
      foreach (var s in scripts)
        Add(s);
    }
    return true;
  }

  #endregion
}
