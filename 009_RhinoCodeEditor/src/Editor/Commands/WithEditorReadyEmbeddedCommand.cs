/*
 * Keeps the editor-ready result only when the editor was launched embedded.
 */
using RhinoCodeEditor.Extensions;

namespace RhinoCodeEditor.Editor.Commands
{
    abstract class WithEditorReadyEmbeddedCommand : WithEditorReadyCommand
    {
        public override void UpdateState(RCE rce)
        {
            base.UpdateState(rce);
            Enabled &= rce.LaunchOptions.Embedded;
        }
    }
}
