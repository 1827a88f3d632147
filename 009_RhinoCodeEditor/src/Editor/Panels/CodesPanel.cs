using System.Text.RegularExpressions;
using RhinoCodeEditor.Controls;
using RhinoCodeEditor.Editor.Controls;
using RhinoCodeEditor.Editor.Panels.Codes;
using RhinoCodeEditor.Editor.Panels.Codes.Editors;

namespace RhinoCodeEditor.Editor.Panels;

/// <summary>
/// The editing area: shows the edit context of the active code.
/// </summary>
internal sealed class CodesPanel : EditorPanel, IStatedControl
{
    /// <summary>
    /// Keeps one edit context per open code; codes closed in the state lose theirs.
    /// </summary>
    public sealed class EditorsHost
    {
        public event EventHandler<EditorContextOpenCodeArgs> OpenedCode;
        public event EventHandler<EditorContextErrorExpandedArgs> ErrorExpanded;
        public event EventHandler EditContextChanged;

        public IEditContext<Control> ActiveEditContext { get; private set; }

        /// <summary>
        /// Throws <see cref="CodeNotOpen" /> when the code has no open edit context.
        /// </summary>
        public Task Goto(Code code, TextPosition position)
        {
            if (!_contexts.TryGetValue(code.Id, out var context))
                throw new CodeNotOpen(code.Id.ToString());

            if (context is MonacoEditContext monaco)
                return monaco.Goto(position);

            (context as EditContext<Control>)?.Goto(position);
            return Task.CompletedTask;
        }

        public void GotoFind(Code code, TextPosition position)
        {
            if (MonacoOf(code) is { } monaco)
                monaco.GotoFind(position);
            else
                Goto(code, position);
        }

        /// <summary>
        /// Whether the code's context shows its editor rather than its preview; a context without
        /// a preview always edits.
        /// </summary>
        public bool IsEditing(Code code) =>
            !_contexts.TryGetValue(code.Id, out var context) || context is not IEditContextPreview preview || preview.IsEditing;

        public void ShowEditContext() => (ActiveEditContext as IEditContextPreview)?.Edit();

        public void ShowPreviewContext() => (ActiveEditContext as IEditContextPreview)?.Preview();

        public void CopySelected()
        {
            if (TextOf(ActiveEditContext) is { } area && SelectedText(area) is { Length: > 0 } text)
                Clipboard.Instance.Text = text;
        }

        public void CutSelected()
        {
            if (TextOf(ActiveEditContext) is { } area && SelectedText(area) is { Length: > 0 } text)
            {
                Clipboard.Instance.Text = text;
                ReplaceSelected(area, string.Empty, false);
            }
        }

        public void PasteSelected()
        {
            if (TextOf(ActiveEditContext) is { } area && Clipboard.Instance.Text is { } text)
                ReplaceSelected(area, text, false);
        }

        /// <summary>
        /// The selection stays on the transformed text; a code without an open editor is left as is.
        /// </summary>
        public Task TransformSelectedToCase(Code code, TextCasing casing)
        {
            if (MonacoOf(code) is { } monaco)
                return monaco.TransformSelectedToCase(casing);

            if (_contexts.TryGetValue(code.Id, out var context) && TextOf(context) is { } area && SelectedText(area) is { Length: > 0 } text)
                ReplaceSelected(area, ToCase(text, casing), true);

            return Task.CompletedTask;
        }

        /// <summary>
        /// A code editor unfolds; the other editors shown keep no folds: every line is already open.
        /// </summary>
        public Task UnfoldAll(Code code) => MonacoOf(code)?.UnfoldAll() ?? Task.CompletedTask;

        public Task UnfoldRegions(Code code) => MonacoOf(code)?.UnfoldRegions() ?? Task.CompletedTask;

        /// <summary>
        /// The code editor a code is edited in; none when it is not open or its language has an editor of its own.
        /// </summary>
        private MonacoEditContext MonacoOf(Code code) =>
            _contexts.TryGetValue(code.Id, out var context) ? context as MonacoEditContext : null;

        /// <summary>
        /// The text area a context edits in; none while it shows a preview.
        /// </summary>
        private static TextArea TextOf(IEditContext<Control> context) =>
            context?.Control as TextArea ?? (context?.Control as Container)?.Children.OfType<TextArea>().FirstOrDefault();

        private static string SelectedText(TextArea area)
        {
            var text = area.Text ?? string.Empty;
            var selection = area.Selection;
            return selection.Start >= 0 && selection.End < text.Length && selection.End >= selection.Start
                ? text.Substring(selection.Start, selection.End - selection.Start + 1)
                : string.Empty;
        }

        /// <summary>
        /// Without a selection the text goes in at the caret (where the empty selection starts).
        /// </summary>
        private static void ReplaceSelected(TextArea area, string replacement, bool select)
        {
            var text = area.Text ?? string.Empty;
            var start = Math.Min(Math.Max(area.Selection.Start, 0), text.Length);
            var length = SelectedText(area).Length;

            area.Text = text.Substring(0, start) + replacement + text.Substring(start + length);
            // An empty range puts the caret after the new text.
            area.Selection = select ? new Range<int>(start, start + replacement.Length - 1) : new Range<int>(start + replacement.Length, start + replacement.Length - 1);
        }

        private static string ToCase(string text, TextCasing casing) => casing switch
        {
            TextCasing.Upper => text.ToUpperInvariant(),
            TextCasing.Lower => text.ToLowerInvariant(),
            // Each word's first letter goes up; the rest stay as written.
            TextCasing.Title => Regex.Replace(text, @"(?<![\p{L}\p{N}'])\p{L}", m => m.Value.ToUpperInvariant()),
            // Underscores, hyphens and blanks between words go; each word after the first starts upper.
            TextCasing.Camel => Regex.Replace(text, @"^\p{Lu}|[_ \t-]+(\p{L})", m => m.Groups[1].Success ? m.Groups[1].Value.ToUpperInvariant() : m.Value.ToLowerInvariant()),
            // Humps and hyphens or blanks between words become underscores, all lower.
            TextCasing.Snake => Regex.Replace(Regex.Replace(text, @"(\p{Ll}|\p{N})(\p{Lu})|(\p{Lu})(\p{Lu}\p{Ll})", "$1$3_$2$4"), @"(?<=\w)[ \t-]+(?=\w)", "_").ToLowerInvariant(),
            _ => text,
        };

        internal void Update(RCE rce, Panel host)
        {
            var open = rce.ActiveState.Codes.Select(c => c.Code).ToList();

            foreach (var id in _contexts.Keys.Where(id => open.All(c => c.Id != id)).ToList())
            {
                _contexts[id].OpenCode -= OnOpenCode;
                _contexts[id].Dispose();
                _contexts.Remove(id);
            }

            foreach (var code in open.Where(c => !_contexts.ContainsKey(c.Id)))
            {
                if (TryEdit(rce, code) is { } context)
                {
                    context.OpenCode += OnOpenCode;
                    _contexts[code.Id] = context;
                }
            }

            var active = rce.ActiveState.ActiveCode?.Code;
            var shown = active is not null && _contexts.TryGetValue(active.Id, out var c) ? c : null;
            if (shown == ActiveEditContext)
                return;

            ActiveEditContext = shown;
            host.Content = shown?.Control;
            EditContextChanged?.Invoke(this, EventArgs.Empty);
        }

        internal void Close()
        {
            foreach (var context in _contexts.Values)
            {
                context.OpenCode -= OnOpenCode;
                context.Dispose();
            }

            _contexts.Clear();
            ActiveEditContext = null;
        }

        /// <summary>
        /// Codes of languages without an editor of their own are edited in the code editor control.
        /// </summary>
        private static IEditContext<Control> TryEdit(RCE rce, Code code)
        {
            try
            {
                return code.Edit<Control>(rce.ActiveOptions.GetEditorOptions(), rce.ActiveOptions.GetEditorTheme());
            }
            catch (NotSupportedException)
            {
                return new MonacoEditContext(s_codeEditorId, code, rce.ActiveOptions.GetEditorOptions(code.Language.Id), rce.ActiveOptions.GetEditorTheme());
            }
        }

        private static readonly EditorIdentity s_codeEditorId = new EditorIdentity("Monaco", "teltera.monaco.eto");

        private void OnOpenCode(object sender, EditorContextOpenCodeArgs e) => OpenedCode?.Invoke(this, e);

        private readonly Dictionary<Guid, IEditContext<Control>> _contexts = new Dictionary<Guid, IEditContext<Control>>();
    }

    public EditorsHost Editors { get; } = new EditorsHost();

    public CodesPanel(RCE rce)
    {
        Content = _host;
    }

    public StateScope StateScope => StateScope.OpenCodesChanged | StateScope.ActiveCodeChange;

    public void UpdateState(RCE rce) => Editors.Update(rce, _host);

    protected override void Dispose(bool disposing)
    {
        if (disposing)
            Editors.Close();

        base.Dispose(disposing);
    }

    private readonly Panel _host = new Panel();
}
