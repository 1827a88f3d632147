using RhinoCodeEditor.Editor.Controls;
using RhinoCodeEditor.Editor.Panels.Codes;

namespace RhinoCodeEditor.Editor.Panels;

/// <summary>
/// The editing area: shows the edit context of the active code.
/// </summary>
internal sealed class CodesPanel : EditorPanel, IStatedControl
{
    /// <summary>
    /// Keeps one edit context per open code that has an editor; codes closed in the state lose
    /// theirs.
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

            (context as EditContext<Control>)?.Goto(position);
            return Task.CompletedTask;
        }

        public void GotoFind(Code code, TextPosition position) => Goto(code, position);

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
        /// Codes of languages without an editor of their own get no context.
        /// </summary>
        private static IEditContext<Control> TryEdit(RCE rce, Code code)
        {
            try
            {
                return code.Edit<Control>(rce.ActiveOptions.GetEditorOptions(), rce.ActiveOptions.GetEditorTheme());
            }
            catch (NotSupportedException)
            {
                return null;
            }
        }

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
