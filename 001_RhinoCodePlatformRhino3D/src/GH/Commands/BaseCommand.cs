/*
 * Shared base for the Grasshopper editor commands, holding the script object each command acts on.
 */
using RhinoCodeEditor;

namespace RhinoCodePlatform.Rhino3D.GH.Commands;

abstract class BaseCommand : CodeEditorCommand
{
  protected IScriptObject m_scriptObj { get; }

  public BaseCommand(string id, CodeEditor editor, IScriptObject scriptObj) :
    base(id, editor)
  {
    m_scriptObj = scriptObj;
  }
}
