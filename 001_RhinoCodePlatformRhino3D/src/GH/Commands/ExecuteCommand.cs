using RhinoCodeEditor;
using RhinoCodeEditor.Commands;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Storage;

namespace RhinoCodePlatform.Rhino3D.GH.Commands;

internal abstract class ExecuteCommand : BaseCommand
{
  readonly BuildKind _kind;

  public ExecuteCommand(string id, CodeEditor editor, IScriptObject scriptObj, BuildKind kind) :
    base(id, editor, scriptObj)
  {
    _kind = kind;
  }

  public override void OnStateChanged()
  {
    Enabled = !m_editor.IsExecuting;
  }

  public override async Task OnExecute(CommandArgs args)
  {
    var code = m_editor.ActiveCode;

    if (code is not null)
    {
      // Only writable modified code is saved before running; unmodified or read-only code runs as it
      // is.
      if ((StorageStatus.Modified == code.StoredStatus) && !code.Storage.IsReadOnly)
      {
        // Script state recording has to happen before altering preview capability
        m_scriptObj.RecordScriptState("Save && Run Script");
        code.Store();

        // Collect params to refresh code dependencies
        m_scriptObj.ParamsCollect();
      }
    }

    // Recomputes even when there is no active code.
    m_scriptObj.ReCompute(_kind);
  }
}
