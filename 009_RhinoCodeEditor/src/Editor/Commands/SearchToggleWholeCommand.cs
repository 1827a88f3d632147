/*
 * Flips whole-word matching in the active search criteria and keeps the whole-word button
 * highlight in step. When TryWithWholeWord refuses, the criteria stay as they were and an error
 * notification is shown.
 */
using System.Threading.Tasks;
using Eto.Forms;
using Rhino.Runtime.Code.Text;
using Rhino.UI;

namespace RhinoCodeEditor.Editor.Commands;

using Attributes;
using Controls;

[CommandId("editor.toggleWholeWord")]
internal sealed class SearchToggleWholeCommand : WithCodeCommand
{
    public SearchToggleWholeCommand()
    {
        Title = Localization.LocalizeString("Toggle Match Whole Word (Search Panel)", 258);
        Description = Localization.LocalizeString("Toggle matching whole word in search panel", 273);
    }

    public override Task ExecuteWith(RCE rce)
    {
        var criteria = rce.ActiveState.ActiveSearchCriteria;
        
        // IsWholeWord is read from the criteria directly, so no cast is needed, unlike the
        // match-case and regex toggles.
        if (criteria.TryWithWholeWord(!criteria.IsWholeWord, out var newCriteria))
        {
            rce.ActiveState.SetSearchCriteria(newCriteria);
            Highlighted = rce.ActiveState.ActiveSearchCriteria.IsWholeWord;
        }
        else
        {
            rce.NotifyError(Localization.LocalizeString("Whole Word is invalid for search term", 726));
        }
        
        return Task.CompletedTask;
    }

    public override void UpdateState(RCE rce)
    {
        base.UpdateState(rce);
        // The |= only adds enablement: debugging enables the command even when the base check
        // disabled it.
        Enabled |= EditorState.DebuggingCode == rce.ActiveState.CurrentState;
        Highlighted = rce.ActiveState.ActiveSearchCriteria.IsWholeWord;
    }
}
