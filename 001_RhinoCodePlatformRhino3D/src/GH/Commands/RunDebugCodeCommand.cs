/*
 * Runs the active script as a Debug build.
 */
using RhinoCodeEditor;
using Rhino.Runtime.Code.Execution;

namespace RhinoCodePlatform.Rhino3D.GH.Commands;

internal sealed class RunDebugCodeCommand : ExecuteCommand
{
  public RunDebugCodeCommand(CodeEditor editor, IScriptObject scriptObj) :
    base("editor.debugCode", editor, scriptObj, BuildKind.Debug)
  {
    Title = "Debug";
    Description = "Debug active script";
  }

  public override void OnStateChanged()
  {
    Enabled = !m_editor.IsExecuting;

    if ( m_editor.ActiveCode is { } code )
    {
      // With no active code, only the executing check applies; otherwise code that cannot be
      // debugged also disables the command.
      Enabled &= code.CanDebug;
    }
  }
}
