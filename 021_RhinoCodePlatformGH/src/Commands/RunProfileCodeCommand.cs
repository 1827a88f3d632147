/*
 * Execute command meant to recompute the owner with a Profile build.
 */
using Rhino.Runtime.Code.Execution;
using RhinoCodeEditor;

namespace RhinoCodePlatform.GH.Commands;

class RunProfileCodeCommand : ExecuteCommand
{
  public RunProfileCodeCommand(CodeEditor editor, IScriptObject scriptObj) : base("editor.profileCode", editor, scriptObj, BuildKind.Profile) { }
}
