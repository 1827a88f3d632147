// Stands in for the scripting runtime's titled source code: a title and a text, its language read from the text's "#!" line, its uri or its title.
using System;
using System.IO;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Execution;

namespace Rhino.Runtime.Code
{
  public partial class Template
  {
    public Template(string title, string text) : this(text)
    {
      Title = title;
      SetLanguageSpec();
    }

    public Template(string title, string text, Uri uri) : this(text)
    {
      Title = title;
      Uri = uri;
      SetLanguageSpec();
    }

    public Template(LanguageSpec languageSpec, string title, string text) : this(languageSpec, text) { Title = title; }

    /// <summary>The spec a "#!" first line or the uri's extension names, else the one of the title's extension, else any.</summary>
    protected virtual void SetLanguageSpec()
    {
      LanguageSpec = RhinoCode.Languages.QuerySpec(this, byUri: true);
      if (LanguageSpec == LanguageSpec.Any && Path.GetExtension(Title ?? string.Empty) is { Length: > 0 } ext)
        LanguageSpec = RhinoCode.Languages.SpecOfExtension(ext) ?? LanguageSpec.Any;
    }
  }
}
