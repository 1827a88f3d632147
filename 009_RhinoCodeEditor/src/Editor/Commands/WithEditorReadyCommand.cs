/*
 * Base rule for commands that are usable whenever the editor is ready. The idle and editing states
 * enable them; the initializing state and every restoring or executing state disable them. Options
 * never change them, and only current-state changes trigger UpdateState.
 */
using RhinoCodeEditor.Extensions;

namespace RhinoCodeEditor.Editor.Commands
{
    abstract class WithEditorReadyCommand : BaseCommand
    {
        public override OptionsScope OptionsScope { get; protected set; } = OptionsScope.Any;

        public override StateScope StateScope { get; protected set; } = StateScope.CurrentStateChange;

        public override void UpdateOptions(RCE rce)
        {
        }

        public override void UpdateState(RCE rce)
        {
            var currentState = rce.ActiveState.CurrentState;
            switch (currentState)
            {
                case EditorState.Initializing:
                    Enabled = false;
                    break;
                case EditorState.Idling:
                case EditorState.EditingCode:
                    Enabled = true;
                    break;
                case EditorState.RestoringCode:
                case EditorState.PlayingCode:
                case EditorState.PlayingForeverCode:
                case EditorState.DebuggingCode:
                case EditorState.ProfilingCode:
                    Enabled = false;
                    break;
                // States that are not listed keep the previous Enabled value.
                default:
                    break;
            }
        }
    }
}
