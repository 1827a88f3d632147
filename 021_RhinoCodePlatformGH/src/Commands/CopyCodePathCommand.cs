/*
 * Copies the active code's storage location to the clipboard, as a local path for file URIs or the
 * absolute URI otherwise; with no active code, or a status not above Actual, it only warns.
 */
using Eto.Forms;
using RhinoCodeEditor;

namespace RhinoCodePlatform.GH.Commands;

class CopyCodePathCommand : BaseCommand
{
  public CopyCodePathCommand(IScriptObject scriptObj) : base(scriptObj) { }

  public override void OnCommandExecute(CodeEditor rce)
  {
    var code = rce.ActiveCode;
    if (code is not null && code.StoredStatus > Rhino.Runtime.Code.Code.StorageStatus.Actual)
    {
      if (code.Storage.Uri.IsFile)
        Clipboard.Instance.Text = code.Storage.Uri.LocalPath;
      else
        Clipboard.Instance.Text = code.Storage.Uri.AbsoluteUri;
    }
    else
    {
      rce.NotifyWarning("Code is stored inside your Grasshopper definition");
    }
  }
}
