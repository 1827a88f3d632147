using RhinoCodeEditor.Commands;
using RhinoCodeEditor.Editor;
using RhinoCodeEditor.Editor.Commands;

namespace RhinoCodeEditor
{
    /// <summary>
    /// A command a host binds to one of the editor's command ids. The editor tells it of option and
    /// state changes and runs it in place of its own command.
    /// </summary>
    public abstract class CodeEditorCommand : ICodeEditorCommand
    {
        protected readonly CodeEditor m_editor;

        public string Id { get; }

        public string IconId { get; }

        public LanguageSpec LanguageSpec { get; }

        public string Title { get; set; }

        public string Description { get; set; }

        public bool Enabled { get; set; } = true;

        /// <summary>
        /// Shown checked in menus and pressed in dashboards.
        /// </summary>
        public bool Highlighted { get; set; }

        /// <summary>
        /// The command as the editor's registry holds it (made when first bound or shown).
        /// </summary>
        internal BoundCommand Bound { get; set; }

        protected CodeEditorCommand(string id, CodeEditor editor)
            : this(id, editor, id)
        {
        }

        protected CodeEditorCommand(string id, CodeEditor editor, string iconId)
        {
            Id = id;
            m_editor = editor;
            IconId = iconId;
            LanguageSpec = LanguageSpec.Any;
        }

        protected CodeEditorCommand(string id, CodeEditor editor, LanguageSpec spec)
            : this(id, editor, id)
        {
            LanguageSpec = spec;
        }

        public virtual void OnOptionsChanged()
        {
        }

        public virtual void OnStateChanged()
        {
        }

        public virtual Task OnExecute(CommandArgs args) => Task.CompletedTask;

        public virtual void OnOptionsChanged(CodeEditor rce) => OnOptionsChanged();

        public virtual void OnStateChanged(CodeEditor rce) => OnStateChanged();

        public virtual void OnCommandExecute(CodeEditor rce) => _ = OnExecute(new CommandArgs());

        /// <summary>
        /// A menu item that runs the command in the editor (for a host's dashboard menu).
        /// </summary>
        public MenuItem CreateMenuItem() => m_editor.Bind(this).CreateMenuItem();

        /// <summary>
        /// A button that runs the command in the editor (for a host's dashboard).
        /// </summary>
        public Control CreateButton(bool compact) => m_editor.Bind(this).CreateButton(compact);

        /// <summary>
        /// Tells every editor command that the shared options changed, so each refreshes.
        /// </summary>
        protected void TriggerEditorOptionsChanged() => RCE.OnSharedOptionsChanged();
    }

    /// <summary>
    /// Binds an editor command id to nothing: the command stays disabled.
    /// </summary>
    public sealed class CodeEditorDisabledCommand : CodeEditorCommand
    {
        public CodeEditorDisabledCommand(CodeEditor editor)
            : base(string.Empty, editor)
        {
            Enabled = false;
        }

        public override void OnStateChanged() => Enabled = false;
    }
}
