/*
 * For active code with status above Actual, opens a file browser at a file URI's local path,
 * notifies that code under the owner's base URI lives in the definition, and warns for any other
 * storage.
 */
using RhinoCodeEditor;

namespace RhinoCodePlatform.GH.Commands;

class RevealCodeCommand : BaseCommand
{
  public RevealCodeCommand(IScriptObject scriptObj) : base(scriptObj) { }

  public override void OnCommandExecute(CodeEditor rce)
  {
    var code = rce.ActiveCode;
    if (code is not null && code.StoredStatus > Rhino.Runtime.Code.Code.StorageStatus.Actual)
    {
      if (code.Storage.Uri.IsFile)
      {
        CodeEditor.OpenFileBrowser(code.Storage.Uri.LocalPath);
      }
      else if (ScriptObject.Base.IsBaseOf(code.Storage.Uri))
      {
        rce.NotifyWarning("Code is stored inside your Grasshopper definition");
      }
      else
      {
        rce.ShowWarning("Code storage is not a file");
      }
    }
  }
}
