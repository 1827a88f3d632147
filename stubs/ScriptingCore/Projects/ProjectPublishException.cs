// Stands in for the scripting runtime's project publish error: a built package the publish target refused.
using System;

namespace Rhino.Runtime.Code.Projects
{
  public class ProjectPublishException : ProjectException
  {
    public ProjectPublishException(string message) : base(message) { }

    public ProjectPublishException(string message, Exception inner) : base(message, inner) { }
  }
}
