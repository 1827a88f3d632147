/*
 * Base for editor commands; keeps the constructor's script object for subclasses.
 */
using RhinoCodeEditor;

namespace RhinoCodePlatform.GH.Commands;

public abstract class BaseCommand : CodeEditorCommand
{
  protected IScriptObject ScriptObject { get; }

  public BaseCommand(IScriptObject scriptObj) : base()
  {
    ScriptObject = scriptObj;
  }
}
