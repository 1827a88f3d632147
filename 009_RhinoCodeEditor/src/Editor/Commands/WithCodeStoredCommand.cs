/*
 * Enables storage commands only while code is being edited and the active code has storage. The
 * initializing, idle, restoring, playing, debugging and profiling states disable them, and any
 * other state leaves Enabled unchanged. Storage changes are in the scope, so HasStorage is read
 * again when it may differ.
 */
using RhinoCodeEditor.Extensions;
using Rhino.Runtime.Code;

namespace RhinoCodeEditor.Editor.Commands
{
    abstract class WithCodeStoredCommand : WithEditorReadyCommand
    {
        public override StateScope StateScope { get; protected set; } =
            StateScope.CurrentStateChange |
            StateScope.ActiveCodeChange |
            StateScope.CodeStorageChange;

        public override void UpdateState(RCE rce)
        {
            var state = rce.ActiveState;
            switch (state.CurrentState)
            {
                case EditorState.Initializing:
                case EditorState.Idling:
                    Enabled = false;
                    break;
                case EditorState.EditingCode:
                    // A null active code, or code without storage, gives false.
                    Enabled = state.ActiveCode?.Code is { HasStorage: true };
                    break;
                case EditorState.RestoringCode:
                case EditorState.PlayingCode:
                case EditorState.PlayingForeverCode:
                case EditorState.DebuggingCode:
                case EditorState.ProfilingCode:
                    Enabled = false;
                    break;
                default:
                    break;
            }
        }
    }
}
