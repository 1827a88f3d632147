// Stands in for the scripting runtime's storage uri errors: a uri that should name a file, or be absolute, and does not.
using System;

namespace Rhino.Runtime.Code.Storage
{
  public sealed class InvalidFileUriException : StorageException
  {
    public InvalidFileUriException(Uri uri) : base($"Uri is not a file uri: {uri}") { }
  }

  public sealed class InvalidAbsoluteUriException : StorageException
  {
    public InvalidAbsoluteUriException(Uri uri) : base($"Uri is not absolute: {uri}") { }
  }
}
