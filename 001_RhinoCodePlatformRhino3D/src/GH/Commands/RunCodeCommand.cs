/*
 * Runs the active script as a Release build, first saving modified writable code through
 * ExecuteCommand.
 */
using RhinoCodeEditor;
using Rhino.Runtime.Code.Execution;

namespace RhinoCodePlatform.Rhino3D.GH.Commands;

internal sealed class RunCodeCommand : ExecuteCommand
{
  public RunCodeCommand(CodeEditor editor, IScriptObject scriptObj) :
    base("editor.runCode", editor, scriptObj, BuildKind.Release)
  {
    Title = "Run";
    Description = "Run active script";
  }
}
