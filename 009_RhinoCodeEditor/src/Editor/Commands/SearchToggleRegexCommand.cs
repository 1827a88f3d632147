/*
 * Flips regular-expression matching in the active search criteria and mirrors the result in the
 * regex button highlight. When TryWithRegex refuses, for instance because the term is not a valid
 * pattern, the criteria are left unchanged. The search panel then shows its error state and a
 * notification is raised.
 */
using System.Threading.Tasks;
using Eto.Forms;
using Rhino.Runtime.Code.Text;
using Rhino.UI;

namespace RhinoCodeEditor.Editor.Commands;

using Attributes;
using Controls;

[CommandId("editor.toggleRegex")]
internal sealed class SearchToggleRegexCommand : WithCodeCommand
{
    public SearchToggleRegexCommand()
    {
        Title = Localization.LocalizeString("Toggle Regular Expressions (Search Panel)", 419);
        Description = Localization.LocalizeString("Toggle using regular expressions in search panel", 420);
    }

    public override Task ExecuteWith(RCE rce)
    {
        var criteria = rce.ActiveState.ActiveSearchCriteria;
        
        // The cast reads the current IsRegex flag; criteria of another type would throw
        // InvalidCastException.
        if (criteria.TryWithRegex(!((TextSearchCriteria)criteria).IsRegex, out var newCriteria))
        {
            rce.ActiveState.SetSearchCriteria(newCriteria);
            Highlighted = ((TextSearchCriteria)rce.ActiveState.ActiveSearchCriteria).IsRegex;
        }
        else
        {
            // Marks the search panel before the notification, so both signal the refused change.
            rce.Browser.Search.ShowError();
            rce.NotifyError(Localization.LocalizeString("Regular Expression is invalid for search term", 654));
        }

        return Task.CompletedTask;
    }

    public override void UpdateState(RCE rce)
    {
        base.UpdateState(rce);
        // The |= can only add enablement: debugging turns it on even if the base check turned it
        // off.
        Enabled |= EditorState.DebuggingCode == rce.ActiveState.CurrentState;
        Highlighted = ((TextSearchCriteria)rce.ActiveState.ActiveSearchCriteria).IsRegex;
    }
}
