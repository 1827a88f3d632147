// Stands in for the scripting runtime's registry error raised when no registered language matches a spec.
using System;
using Rhino.Runtime.Code.Languages;

namespace Rhino.Runtime.Code.Registry
{
  public sealed class LanguageMissingException : Exception
  {
    public LanguageSpec LanguageSpec { get; }

    public LanguageMissingException(LanguageSpec languageSpec) : base($"Language {languageSpec} is not registered") { LanguageSpec = languageSpec; }
  }
}
