/*
 * Copies the location of the active script to the clipboard, as a local path for file storage or
 * as the full absolute URI otherwise.
 */
using RhinoCodeEditor;
using RhinoCodeEditor.Commands;
using Rhino.Runtime.Code.Storage;

using Eto.Forms;

namespace RhinoCodePlatform.Rhino3D.GH.Commands;

internal sealed class CopyCodePathCommand : BaseCommand
{
  public CopyCodePathCommand(CodeEditor editor, IScriptObject scriptObj) :
    base("editor.copyCodePath", editor, scriptObj)
  {
    Title = "Copy Path";
    Description = "Copy absolute path of active script to clipboard";
  }

  public override async Task OnExecute(CommandArgs args)
  {
    var code = m_editor.ActiveCode;

    if (code is not null && code.HasStorage)
    {
      if (code.Storage.Uri.IsFile)
      {
        Clipboard.Instance.Text = code.Storage.Uri.ToPath();
      }
      else
      {
        Clipboard.Instance.Text = code.Storage.Uri.AbsoluteUri;
      }
    }
    else
    {
      // Reached both when no code is active and when the code has no storage, so this one message
      // covers either case.
      m_editor.NotifyWarning("Code is stored inside your Grasshopper definition");
    }
  }
}
