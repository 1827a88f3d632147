/*
 * Flips case sensitivity of the active search criteria and keeps the match-case button highlight
 * in step. TryWithCaseSensitive produces the new criteria; if it refuses, the criteria stay
 * unchanged and an error notification is shown.
 */
using System.Threading.Tasks;
using Eto.Forms;
using Rhino.Runtime.Code.Text;
using Rhino.UI;

namespace RhinoCodeEditor.Editor.Commands;

using Attributes;
using Controls;

[CommandId("editor.toggleMatchCase")]
internal sealed class SearchToggleMatchCaseCommand : WithCodeCommand
{
    public SearchToggleMatchCaseCommand()
    {
        Title = Localization.LocalizeString("Toggle Match Case (Search Panel)", 381);
        Description = Localization.LocalizeString("Toggle matching case in search panel", 417);
    }

    public override Task ExecuteWith(RCE rce)
    {
        var criteria = rce.ActiveState.ActiveSearchCriteria;
        
        // The cast reads the current flag; criteria of another type would throw
        // InvalidCastException here.
        if (criteria.TryWithCaseSensitive(!((TextSearchCriteria)criteria).IsCaseSensitive, out var newCriteria))
        {
            rce.ActiveState.SetSearchCriteria(newCriteria);
            // The highlight is read back from the stored criteria rather than from the requested
            // value.
            Highlighted = ((TextSearchCriteria)rce.ActiveState.ActiveSearchCriteria).IsCaseSensitive;
        }
        else
        {
            rce.NotifyError(Localization.LocalizeString("Match Case is invalid for search term", 653));
        }

        return Task.CompletedTask;
    }

    public override void UpdateState(RCE rce)
    {
        base.UpdateState(rce);
        // The |= can only turn Enabled on: debugging enables the command even when the base check
        // disabled it.
        Enabled |= EditorState.DebuggingCode == rce.ActiveState.CurrentState;
        Highlighted = ((TextSearchCriteria)rce.ActiveState.ActiveSearchCriteria).IsCaseSensitive;
    }
}
