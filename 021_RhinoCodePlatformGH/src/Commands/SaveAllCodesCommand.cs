/*
 * Stores every open code with status above Actual and writable storage, calling the owner's Save
 * after each code, then recomputes once as a Release build.
 */
using RhinoCodeEditor;

namespace RhinoCodePlatform.GH.Commands;

class SaveAllCodesCommand : BaseCommand
{
  public SaveAllCodesCommand(CodeEditor editor, IScriptObject scriptObj) : base("editor.saveAllCodes", editor, scriptObj) { }

  public override async Task OnExecute(CommandArgs args)
  {
    foreach (var code in m_editor.Codes)
    {
      if (code.StoredStatus > StorageStatus.Actual)
      {
        if (!code.Storage.IsReadOnly)
        {
          code.Store();
        }
      }

      m_scriptObj.Save();
    }

    m_scriptObj.ReCompute(Rhino.Runtime.Code.Execution.BuildKind.Release);
  }
}
