// Stands in for the scripting runtime's mark on the assemblies it builds from a code.
using System;

namespace Rhino.Runtime.Code.Execution
{
  [AttributeUsage(AttributeTargets.Assembly)]
  public sealed class SourceIdentityAttribute : Attribute
  {
    public string SourceId { get; }

    public SourceIdentityAttribute(string sourceId) { SourceId = sourceId; }
  }
}
