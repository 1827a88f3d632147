// Stands in for the scripting runtime's storage error: stored data that can not be read as what it should be.
using System;

namespace Rhino.Runtime.Code.Storage
{
  public class StorageException : Exception
  {
    public StorageException(string message) : base(message) { }
  }
}
