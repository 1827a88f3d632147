/*
 * Placeholder command that turns itself off on every state change and does nothing when run.
 */
using RhinoCodeEditor;

namespace RhinoCodePlatform.GH.Commands;

class DisabledCommand : BaseCommand
{
  public DisabledCommand(IScriptObject scriptObj) : base(scriptObj) { }

  public override void OnStateChanged(CodeEditor rce)
  {
    Enabled = false;
  }

  public override void OnCommandExecute(CodeEditor rce)
  { }
}
