using Rhino.Runtime.Code.Execution;
using RhinoCodeEditor;

namespace RhinoCodePlatform.GH.Commands;

/// <summary>
/// Runs the code as a profile build.
/// </summary>
class RunProfileCodeCommand : ExecuteCommand
{
  public RunProfileCodeCommand(IScriptObject scriptObj) : base(scriptObj, BuildKind.Profile) { }
}
