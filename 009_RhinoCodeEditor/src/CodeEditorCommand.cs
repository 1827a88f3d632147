using RhinoCodeEditor.Commands;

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
