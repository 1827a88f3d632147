/*
 * Execute command that recomputes the owner as a Release build.
 */
using Rhino.Runtime.Code.Execution;

namespace RhinoCodePlatform.GH.Commands;

class RunCodeCommand : ExecuteCommand
{
  public RunCodeCommand(IScriptObject scriptObj) : base(scriptObj, BuildKind.Release) { }
}
