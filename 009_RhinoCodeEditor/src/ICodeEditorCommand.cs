/*
 * Declares what an editor command exposes: display text, an enabled flag, and callbacks the
 * CodeEditor invokes when options change, when state changes and on execution.
 */
using Eto.Drawing;

using RhinoCodeEditor.Themes;

using Rhino.UI;

namespace RhinoCodeEditor
{
    public interface ICodeEditorCommand
    {
        string Title { get; }

        string Description { get; }

        bool Enabled { get; }

        void OnOptionsChanged(CodeEditor rce);

        void OnStateChanged(CodeEditor rce);

        void OnCommandExecute(CodeEditor rce);
    }
}
