/*
 * Closes the editor for its active code: the same save, discard or cancel prompt used when closing
 * a single script runs first, and the editor is hidden only when that prompt path returns true.
 */
using RhinoCodeEditor;
using RhinoCodeEditor.Commands;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Storage;

namespace RhinoCodePlatform.Rhino3D.GH.Commands;

internal sealed class CloseEditorCommand : BaseCommand
{
  public CloseEditorCommand(CodeEditor editor, IScriptObject scriptObj) :
    base("editor.closeEditor", editor, scriptObj)
  {
    Title = "Close";
    Description = "Close active editor";
  }


  public override async Task OnExecute(CommandArgs args)
  {
    if (m_editor.ActiveCode is Code activeCode)
    {
      if (CloseCodeCommand.TryCloseCode(m_editor, m_scriptObj, activeCode, args))
      {
        m_editor.Hide();
      }
    }
  }
}
