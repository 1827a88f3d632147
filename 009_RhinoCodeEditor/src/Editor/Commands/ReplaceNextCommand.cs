/*
 * Replaces one search match in the active code and pushes an undoable action for it. If a match is
 * selected in the search tray, the replacement happens at its position; without one, the first
 * match of the criteria is used. The action keeps the replaced match, so undo writes the original
 * text back at the same position.
 */
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Contexts;
using Rhino.Runtime.Code.History;
using Rhino.Runtime.Code.Text;
using RhinoCodeEditor.Attributes;
using Rhino.UI;
using System.Threading.Tasks;

using SearchMatchItem = RhinoCodeEditor.Editor.Panels.Browsers.SearchTray.SearchMatchItem;

namespace RhinoCodeEditor.Editor.Commands;

[CommandId("editor.replaceNext", Eto.Forms.Keys.None, true, true)]
internal sealed class ReplaceNextCommand : WithCodeCommand
{
    private sealed class Action : CodeCommandAction
    {
        private static readonly string s_name
            = Localization.LocalizeString("Replace Next", "Redo name for replace next action");

        /// <summary>
        /// Holds the match as it was before replacement. Redo and Undo swap its text and the
        /// replace term at its position.
        /// </summary>
        private readonly TextSearchMatch _before;
        private readonly TextSearchReplaceCriteria _criteria;

        public Action(ICode code, TextSearchMatch match, TextSearchReplaceCriteria criteria)
            : base(s_name, code.Id)
        {
            _before = match;
            _criteria = criteria;
        }

        public override Task Redo(RCE rce)
        {
            // The code is looked up by id on each call, so nothing happens if it is no longer
            // open.
            var code = rce.ActiveState.FindCode(CodeId)?.Code;
            if (code is not null)
            {
                code.Text.ReplaceFirst(_before.Position, new TextSearchReplaceCriteria(_before.Text, _criteria.ReplaceTerm));
            }
            return Task.CompletedTask;
        }

        public override Task Undo(RCE rce)
        {
            var code = rce.ActiveState.FindCode(CodeId)?.Code;
            if (code is not null)
            {
                code.Text.ReplaceFirst(_before.Position, new TextSearchReplaceCriteria(_criteria.ReplaceTerm, _before.Text));
            }
            return Task.CompletedTask;
        }
    }

    public ReplaceNextCommand()
    {
        Title = Localization.LocalizeString("Replace Next", "Name of command to replace next matched text");
        Description = Localization.LocalizeString("Replace next occurrence of matched terms with given text", "Replace next command description");
    }

    public override Task ExecuteWith(RCE rce)
    {
        var code = rce.ActiveState.ActiveCode.Code;
        var criteria = rce.ActiveState.ActiveSearchCriteria.ToSearchReplaceCriteria();

        bool replaced;
        TextSearchMatch match;
        if (rce.Browser.Search.SelectedItem is SearchMatchItem item)
        {
            replaced = code.Text.ReplaceFirst(item.Match.Position, criteria, out match);
        }
        else
        {
            replaced = code.Text.ReplaceFirst(criteria, out match);
        }

        // No action is pushed when nothing was replaced, so a search that finds nothing leaves the
        // undo history unchanged.
        if (replaced)
        {
            rce.Actions.Push(new Action(code, match, criteria));
        }
        return Task.CompletedTask;
    }
}
