/*
 * Hides the editor, first storing writable active code whose status is at or below Modified and
 * recomputing the owner as a Release build.
 */
using RhinoCodeEditor;

using Rhino.Runtime.Code.Execution;

namespace RhinoCodePlatform.GH.Commands;

class CloseEditorCommand : BaseCommand
{
  public CloseEditorCommand(IScriptObject scriptObj) : base(scriptObj) { }

  public override void OnCommandExecute(CodeEditor rce)
  {
    var code = rce.ActiveCode;
    if (code is not null && code.StoredStatus <= Rhino.Runtime.Code.Code.StorageStatus.Modified)
    {
      if (!code.Storage.IsReadOnly)
      {
        code.Store();
        ScriptObject.ReCompute(BuildKind.Release);
      }
    }

    rce.Hide();
  }
}
