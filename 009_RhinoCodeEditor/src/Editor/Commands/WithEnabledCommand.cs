/*
 * The constructor enables the command, UpdateState never changes it, and StateScope keeps its
 * default value.
 */
namespace RhinoCodeEditor.Editor.Commands
{
    abstract class WithEnabledCommand : WithEditorReadyCommand
    {
        public override StateScope StateScope { get; protected set; }

        protected WithEnabledCommand() => Enabled = true;

        public override void UpdateState(RCE rce)
        {
        }
    }
}
