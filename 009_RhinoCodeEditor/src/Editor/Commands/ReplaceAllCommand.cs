/*
 * Replaces every search match, in the active code or in all open codes, and records one undoable
 * action for each code that changed. The replacement runs inside a batch change. Each action keeps
 * the original matches, so undo can write the old text back at their positions.
 */
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Contexts;
using Rhino.Runtime.Code.History;
using Rhino.Runtime.Code.Text;
using RhinoCodeEditor.Attributes;
using Rhino.UI;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RhinoCodeEditor.Editor.Commands;

[CommandId("editor.replaceAll", Eto.Forms.Keys.None, true, true)]
internal sealed class ReplaceAllCommand : WithCodeCommand
{
    /// <summary>
    /// Redo and Undo look the code up by id when they run, so a code that is no longer open is left
    /// alone.
    /// </summary>
    private sealed class Action : CodeCommandAction
    {
        private static readonly string s_name
            = Localization.LocalizeString("Replace All", "Redo name for replace all action");

        private readonly TextSearchMatch[] _befores;
        private readonly TextSearchReplaceCriteria _criteria;

        public Action(ICode code, IEnumerable<TextSearchMatch> matches, TextSearchReplaceCriteria criteria)
            : base(s_name, code.Id)
        {
            // ToArray copies the matches once, so later redo and undo replay the same list.
            _befores = matches.ToArray();
            _criteria = criteria;
        }

        public override Task Redo(RCE rce)
        {
            var code = rce.ActiveState.FindCode(CodeId)?.Code;
            if (code is not null)
            {
                foreach (var match in _befores)
                {
                    // Each match is replaced using its own text rather than the original search
                    // term, so pattern searches redo to the same concrete strings.
                    code.Text.ReplaceFirst(match.Position, new TextSearchReplaceCriteria(match.Text, _criteria.ReplaceTerm));
                }
            }
            return Task.CompletedTask;
        }

        public override Task Undo(RCE rce)
        {
            var code = rce.ActiveState.FindCode(CodeId)?.Code;
            if (code is not null)
            {
                foreach (var match in _befores)
                {
                    code.Text.ReplaceFirst(match.Position, new TextSearchReplaceCriteria(_criteria.ReplaceTerm, match.Text));
                }
            }
            return Task.CompletedTask;
        }
    }

    public ReplaceAllCommand()
    {
        Title = Localization.LocalizeString("Replace All", "Name of command to replace all matched text");
        Description = Localization.LocalizeString("Replace all matched terms with given text", "Replace all command description");
    }

    public override Task ExecuteWith(RCE rce)
    {
        IEnumerable<Code>? codes = null;
        // IsActiveScriptOnly narrows the scope to the active code; otherwise every code in the
        // editor state is searched.
        if (rce.ActiveState.ActiveSearchCriteria.IsActiveScriptOnly)
        {
            codes = Enumerable.Repeat(rce.ActiveState.ActiveCode.Code, 1);
        }
        else
        {
            codes = rce.ActiveState.Codes.Select(static sc => sc.Code);
        }

        var criteria = rce.ActiveState.ActiveSearchCriteria.ToSearchReplaceCriteria();
        using (rce.ActiveState.BatchChange())
        {
            foreach (var item in codes)
            {
                // Codes with no match push no action, so each undo step corresponds to a code that
                // actually changed.
                if (item.Text.ReplaceAny(criteria, out var matches))
                {
                    rce.Actions.Push(new Action(item, matches, criteria));
                }
            }
        }
        return Task.CompletedTask;
    }
}
