/*
 * Two search tray commands. One clears the active search and can be undone; the other switches
 * search and replace between the active script and all open scripts. Both read and write the
 * editor state's active search criteria through SetSearchCriteria.
 */
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Contexts;
using Rhino.Runtime.Code.History;
using Rhino.Runtime.Code.Text;
using RhinoCodeEditor.Attributes;
using RhinoCodeEditor.Editor.Inputs;
using static RhinoCodeEditor.Editor.Panels.Browsers.SearchTray;
using RhinoCodeEditor.Editor.Panels.Messages;
using Rhino.UI;
using System.Threading.Tasks;

namespace RhinoCodeEditor.Editor.Commands;

[CommandId("editor.clearSearch", Eto.Forms.Keys.None, true, true)]
internal sealed class SearchClearCommand : WithInitCommand
{
    /// <summary>
    /// SearchCriteriaChanged re-evaluates enablement whenever the criteria change, since enablement
    /// depends on the search term.
    /// </summary>
    public override StateScope StateScope { get; protected set; } = StateScope.CurrentStateChange | StateScope.SearchCriteriaChanged;
    private static readonly string s_name = Localization.LocalizeString("Clear Search", "Name of command to clear search");
    private sealed class Action : CommandAction
    {
        /// <summary>
        /// The criteria as they were before clearing. Undo restores them in full, while Redo sets
        /// SearchTrayCriteria.None.
        /// </summary>
        private readonly SearchTrayCriteria _criteria;
        public Action(SearchTrayCriteria criteria) : base(s_name)
        {
            _criteria = criteria;
        }

        public override Task Redo(RCE rce)
        {
            rce.ActiveState.SetSearchCriteria(SearchTrayCriteria.None);
            return Task.CompletedTask;
        }

        public override Task Undo(RCE rce)
        {
            rce.ActiveState.SetSearchCriteria(_criteria);
            return Task.CompletedTask;
        }
    }

    public SearchClearCommand()
    {
        Title = s_name;
        Description = Localization.LocalizeString("Clear search results", "Clear current search results command description");
    }

    public override Task ExecuteWith(RCE rce)
    {
        var activeCriteria = rce.ActiveState.ActiveSearchCriteria;
        // When the criteria cannot be cleared, the state stays as it is and no undo action is
        // pushed.
        if (activeCriteria.TryWithNoSearchReplace(out var noSearchNoReplaceCriteria))
        {
            rce.ActiveState.SetSearchCriteria(noSearchNoReplaceCriteria);
            rce.Actions.Push(new Action(activeCriteria));
        }
        return Task.CompletedTask;
    }

    public override void UpdateState(RCE rce)
    {
        base.UpdateState(rce);
        // Enabled only while the search term differs from that of SearchTrayCriteria.None.
        Enabled &= rce.ActiveState.ActiveSearchCriteria.SearchTerm != SearchTrayCriteria.None.SearchTerm;
    }

}

// Nothing happens when you "undo/redo" this command since it only affects outgoing searching within the same code editor, which isn't a thing
[CommandId("editor.toggleActiveOnly", Eto.Forms.Keys.None, true, true)]
internal sealed class SearchToggleActiveOnlyCommand : WithCodeCommand
{
    public SearchToggleActiveOnlyCommand()
    {
        Title = Localization.LocalizeString("Toggle Search Active or All Scripts", "Toggle search scope command name");
        Description = Localization.LocalizeString("Toggle search and replace in active script or all open scripts", "Toggle search scope command description");
    }

    public override Task ExecuteWith(RCE rce)
    {
        var activeCriteria = rce.ActiveState.ActiveSearchCriteria;

        // Attempt change
        if (activeCriteria.TryWithActiveScriptOnly(!activeCriteria.IsActiveScriptOnly, out var applied))
        {
            // The flipped scope is applied only when the criteria accept it. Otherwise the state
            // is unchanged and an error notice is shown.
            rce.ActiveState.SetSearchCriteria(
                applied
            );
            // Highlighted is true while searching all open scripts, and it is read back from the
            // state after the change.
            Highlighted = !rce.ActiveState.ActiveSearchCriteria.IsActiveScriptOnly;
            return Task.CompletedTask;
        }
        rce.NotifyError(Localization.LocalizeString("Search Active is invalid for search term", "Invalid search for term due to RegEx failure"));
        return Task.CompletedTask;
    }

    public override void UpdateState(RCE rce)
    {
        base.UpdateState(rce);
        // The OR keeps the command enabled while code is being debugged, even when the base check
        // disabled it.
        Enabled |= EditorState.DebuggingCode == rce.ActiveState.CurrentState;
        // Highlighted is refreshed here as well, so it follows criteria changed by other commands.
        Highlighted = !rce.ActiveState.ActiveSearchCriteria.IsActiveScriptOnly;
    }
}
