// Stands in for the scripting runtime code's permissions: whether the code may be staged and stored (a plug-in's code may be neither).
using System;

namespace Rhino.Runtime.Code
{
  public sealed class CodePermissions
  {
    public bool AllowStage { get; set; } = true;
    public bool AllowStore { get; set; } = true;
  }

  public abstract partial class Code
  {
    public CodePermissions Permissions { get; } = new CodePermissions();
  }

  /// <summary>Thrown when an assembly a project needs can not be loaded.</summary>
  public class LoadAssemblyException : Exception
  {
    public LoadAssemblyException(string message, Exception inner) : base(message, inner) { }
  }
}
