/*
 * Keeps the editor-ready result only when the editor was not launched embedded.
 */
using RhinoCodeEditor.Extensions;

namespace RhinoCodeEditor.Editor.Commands
{
    abstract class WithEditorReadyNotEmbeddedCommand : WithEditorReadyCommand
    {
        public override void UpdateState(RCE rce)
        {
            base.UpdateState(rce);
            Enabled &= !rce.LaunchOptions.Embedded;
        }
    }
}
