using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;

using RhinoCodeEditor;

namespace RhinoCodePlatform.GH.Commands;

class SaveCodeCommand : BaseCommand
{
  public SaveCodeCommand(IScriptObject scriptObj) : base(scriptObj) { }

  public override void OnStateChanged(CodeEditor rce)
  {
    base.OnStateChanged(rce);

    var code = rce.ActiveCode;
    // Marks the owning document modified while the active code has unsaved edits.
    if (code?.StoredStatus == Code.StorageStatus.Modified)
    {
      ScriptObject.Modify();
    }
  }

  public override void OnCommandExecute(CodeEditor rce)
  {
    var code = rce.ActiveCode;
    // Stores the code, marks the document for saving and recomputes, but only when the storage is
    // writable.
    if (code is not null && code.StoredStatus > Code.StorageStatus.Actual)
    {
      if (!code.Storage.IsReadOnly)
      {
        code.Store();
        ScriptObject.Save();
        ScriptObject.ReCompute(BuildKind.Release);
      }
    }
  }
}
