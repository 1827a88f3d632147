// Stands in for the scripting runtime's language error: a code whose language can not be found or used.
using System;

namespace Rhino.Runtime.Code.Languages
{
  public class LanguageException : Exception
  {
    public LanguageException(string message) : base(message) { }
  }
}
