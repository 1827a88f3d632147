using Eto.Forms;
using RhinoCodeEditor;
using RhinoCodeEditor.Commands;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Storage;

namespace RhinoCodePlatform.Rhino3D.GH.Commands;

internal sealed class CloseCodeCommand : BaseCommand
{
  /// <summary>
  /// Returns false and cancels the command only when the user dismisses the prompt. Yes saves and
  /// No restores, but only for writable stored code; both recollect params and recompute.
  /// </summary>
  public static bool TryCloseCode(CodeEditor editor, IScriptObject scriptObj, Code code, CommandArgs args)
  {
    var status = code.StoredStatus;

    bool databaseStatus = (status == StorageStatus.Stored) && !code.Storage.IsReadOnly;
    // Edits whose save status is unknown are still prompted for, but they are not stored or
    // restored.
    bool editStatus = status == StorageStatus.UnkownSaveStatus;

    if (databaseStatus || editStatus)
    {
      // The document is modified; ask the user what he wants to do with it...
      var result = editor.PromptQuestion("Do you want to save before closing?",
        MessageBoxType.Question, true, true);

      switch (result)
      {
        case DialogResult.Yes:

            // Save first to ensure the latest changes are stored.
            if (databaseStatus)
            {
              // The state is recorded before Store, so the change can be undone.
              scriptObj.RecordScriptState("Save Script");
              code.Store();
            }

            // Then recollect parameters and recompute.
            scriptObj.ParamsCollect();
            scriptObj.ReCompute();

            break;

        case DialogResult.No:

            // If the code is in database, restore the original state.
            if (databaseStatus)
            {
              scriptObj.RecordScriptState("Save Script");
              code.Restore();
            }

            // Then recollect parameters and recompute.
            scriptObj.ParamsCollect();
            scriptObj.ReCompute();

            break;

        default:
          args.Cancel = true;
          return false;
      }
    }
    return true;
  }

  public CloseCodeCommand(CodeEditor editor, IScriptObject scriptObj) :
    base("editor.closeCode", editor, scriptObj)
  {
    Title = "Close";
    Description = "Close active script";
  }


  public override async Task OnExecute(CommandArgs args)
  {
    if (args.TargetCode is Code activeCode &&
        TryCloseCode(m_editor, m_scriptObj, activeCode, args))
    {
      // Never remove original code; 
      // Since we subscribed to STC event in editor, the script 
      // object should be up to date to revert to original code.
      var originCode = m_editor.Codes.FirstOrDefault();

      // The first code is the script's own and is never removed; only additional tabs close.
      if (originCode is not null && originCode.Id != activeCode.Id)
      {
        m_editor.RemoveCode(activeCode);
      }
    }
  }
}
