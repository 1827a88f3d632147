/*
 * Narrows the editor-ready rule for commands that change code. It also requires no preview, no
 * executing group, and an active code that is writable and has storage; a null active code
 * disables the command.
 */
using RhinoCodeEditor.Extensions;

namespace RhinoCodeEditor.Editor.Commands
{
    abstract class WithCodeWriteCommand : WithEditorReadyCommand
    {
        public override StateScope StateScope { get; protected set; } =
            StateScope.CurrentStateChange |
            StateScope.ActiveCodeChange |
            StateScope.PreviewChanged |
            StateScope.CodeReadonlyChange |
            StateScope.CodeStorageChange;

        public override void UpdateState(RCE rce)
        {
            base.UpdateState(rce);
            var state = rce.ActiveState;
            Enabled &= (!state.HasPreview) &&
                (!state.IsGroupExecuting) &&
                (state.ActiveCode is { ReadOnly: false, Code.HasStorage: true });
        }
    }
}
