/*
 * Shared base for run commands: enabled only while the editor isn't executing, and on execute
 * stores writable active code whose status is above Actual, then recomputes the owner with the
 * build kind fixed at construction.
 */
using Rhino.Runtime.Code.Execution;
using RhinoCodeEditor;

namespace RhinoCodePlatform.GH.Commands;

abstract class ExecuteCommand : BaseCommand
{
  private readonly BuildKind _kind;

  public ExecuteCommand(IScriptObject scriptObj, BuildKind kind) : base(scriptObj)
  {
    _kind = kind;
  }

  public override void OnStateChanged(CodeEditor rce)
  {
    Enabled = !rce.IsExecuting;
  }

  public override void OnCommandExecute(CodeEditor rce)
  {
    var code = rce.ActiveCode;
    if (code is not null && code.StoredStatus > Rhino.Runtime.Code.Code.StorageStatus.Actual)
    {
      if (!code.Storage.IsReadOnly)
      {
        code.Store();
        ScriptObject.ReCompute(_kind);
      }
    }
  }
}
