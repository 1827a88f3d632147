// Stands in for the scripting runtime's missing project server error: no registered server opens a project's storage.
using System;

namespace Rhino.Runtime.Code.Projects
{
  public sealed class ProjectServerNotFoundException : Exception
  {
    public ProjectServerNotFoundException(Uri uri) : base($"No project server opens {uri}") { }
  }
}
