// Stands in for the scripting runtime's refusal to add a code to a library that already holds one of its name.
using System;

namespace Rhino.Runtime.Code.Storage
{
  public class LibraryCodeExistsException : Exception
  {
    public ICode Code { get; }

    public LibraryCodeExistsException(ICode code) : base($"A code named \"{code.Title}\" already exists") { Code = code; }
  }
}
