// Stands in for the scripting runtime's error raised when a code's language is not registered.
using System;
using Rhino.Runtime.Code.Languages;

namespace Rhino.Runtime.Code
{
  public class CodeLanguageNotFoundException : Exception
  {
    public LanguageSpec LanguageSpec { get; }

    public CodeLanguageNotFoundException(LanguageSpec languageSpec) : base($"Language {languageSpec} is not registered") { LanguageSpec = languageSpec; }
  }
}
