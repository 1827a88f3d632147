/*
 * Command that flips case-sensitive matching in the search panel. It copies the panel's criteria
 * onto the active state and mirrors the flag in its highlight.
 */
using Rhino.Runtime.Code.Languages;
using RhinoCodeEditor.Attributes;
using RhinoCodeEditor.Editor.Browser;
using RhinoCodeEditor.Editor.Languages;

namespace RhinoCodeEditor.Editor.Commands
{
  [CommandId("editor.toggleMatchCase")]
  sealed class SearchToggleMatchCase : WithCodeCommand
  {
    public SearchToggleMatchCase()
    {
      Title = "Toggle Match Case (Search Panel)".Localize() ;
      Description = "Toggle matching case in search panel".Localize();
    }

    public override void ExecuteWith(RCE rce)
    {
      rce.Browser.Search.MatchCase = !rce.Browser.Search.MatchCase;
      // Reassigns the active state's search criteria from the panel after the flip, so the state
      // receives the updated match-case setting.
      rce.ActiveState.ActiveSearchCriteria = rce.Browser.Search.Criteria;
      Highlighted = rce.Browser.Search.MatchCase;
    }

    public override void UpdateState(RCE rce)
    {
      base.UpdateState(rce);

      // The |= keeps the command available while debugging, even when the code-based base check
      // disabled it.
      Enabled |= rce.ActiveState.CurrentState == EditorState.DebuggingCode;
    }
  }
}
