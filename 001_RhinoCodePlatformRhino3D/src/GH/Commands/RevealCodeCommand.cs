/*
 * Opens the system file browser at the active script's file; for non-file storage it only reports
 * where the code lives, and it does nothing when there is no active code or no storage.
 */
using RhinoCodeEditor;
using RhinoCodeEditor.Commands;
using Rhino.Runtime.Code.Storage;

namespace RhinoCodePlatform.Rhino3D.GH.Commands;

internal sealed class RevealCodeCommand : BaseCommand
{
  public RevealCodeCommand(CodeEditor editor, IScriptObject scriptObj) :
    base("editor.revealCode", editor, scriptObj)
  {
    Title = "Reveal in Finder";
    Description = "Reveal active script in finder";
  }

  public override async Task OnExecute(CommandArgs args)
  {
    var code = m_editor.ActiveCode;

    if (code is not null && code.HasStorage)
    {
      if (code.Storage.Uri.IsFile)
      {
        CodeEditor.OpenFileBrowser(code.Storage.Uri.ToPath());
      }
      else
      {
        // NOTE: storage is relative to the ScriptObject base url
        if (m_scriptObj.Base.IsBaseOf(code.Storage.Uri))
        {
          // A storage URI under the script object's base lives in the definition, so this is a
          // notice rather than a warning dialog.
          m_editor.NotifyWarning("Code is stored inside your Grasshopper definition");
        }
        else
        {
          // Any other non-file URI gets a warning dialog instead.
          m_editor.ShowWarning("Code storage is not a file");
        }
      }
    }
  }
}
