// Stands in for the scripting runtime's source code of a given language: a text, and where it sits, read as a code of the language the spec names.
using System;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Execution;

namespace Rhino.Runtime.Code
{
  public partial class Template
  {
    public Template(LanguageSpec languageSpec, string text) : this(text) { LanguageSpec = languageSpec; }

    public Template(LanguageSpec languageSpec, string text, Uri uri) : this(languageSpec, text) { Uri = uri; }
  }
}
