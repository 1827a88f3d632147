/*
 * Saves the active code: on state changes it marks the owner modified while the status is
 * Modified, and on execute it stores writable code above Actual, then saves and recomputes the
 * owner as Release.
 */
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;

using RhinoCodeEditor;

namespace RhinoCodePlatform.GH.Commands;

class SaveCodeCommand : BaseCommand
{
  public SaveCodeCommand(CodeEditor editor, IScriptObject scriptObj) : base("editor.saveCode", editor, scriptObj) { }

  public override void OnStateChanged(CodeEditor rce)
  {
    base.OnStateChanged(rce);

    var code = rce.ActiveCode;
    if (code?.StoredStatus == StorageStatus.Modified)
    {
      m_scriptObj.Modify();
    }
  }

  public override async Task OnExecute(CommandArgs args)
  {
    var code = m_editor.ActiveCode;
    if (code is not null && code.StoredStatus > StorageStatus.Actual)
    {
      if (!code.Storage.IsReadOnly)
      {
        code.Store();
        m_scriptObj.Save();
        m_scriptObj.ReCompute(BuildKind.Release);
      }
    }
  }
}
