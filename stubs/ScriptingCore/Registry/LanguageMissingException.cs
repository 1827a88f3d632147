// Stands in for the scripting runtime's registry error raised when no registered language matches a spec.
using System;
using Rhino.Runtime.Code.Languages;

namespace Rhino.Runtime.Code.Registry
{
  /// <summary>The registry's form of the missing-language error, caught as either.</summary>
  public sealed class LanguageMissingException : CodeLanguageNotFoundException
  {
    public LanguageMissingException(LanguageSpec languageSpec) : base(languageSpec) { }
  }
}
