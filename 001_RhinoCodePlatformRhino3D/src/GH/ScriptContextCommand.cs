/*
 * Base for code-editor commands tied to a script context: it passes the context's code editor to
 * CodeEditorCommand and keeps the context in m_context for subclasses.
 */
using Eto.Drawing;
using Eto.Forms;

using RhinoCodeEditor;

namespace RhinoCodePlatform.Rhino3D.GH
{
    public abstract class ScriptContextCommand<TScriptContext, TScript> : CodeEditorCommand
        where TScriptContext : ScriptContext<TScript>
        where TScript : RhinoCodePlatform.GH.Script, new()
    {
        protected TScriptContext m_context;
        public ScriptContextCommand(string id, TScriptContext context, string iconId) : base(id, context.ScriptEditor.CodeEditor, iconId)
        {
            m_context = context;
        }
    }
}
