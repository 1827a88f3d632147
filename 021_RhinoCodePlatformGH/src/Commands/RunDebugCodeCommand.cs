/*
 * Execute command for Debug builds, disabled while executing or when the active code cannot debug;
 * it posts a macOS notice once per instance the first time it is enabled.
 */
using Rhino.Runtime.Code.Execution;

using RhinoCodeEditor;

namespace RhinoCodePlatform.GH.Commands;

class RunDebugCodeCommand : ExecuteCommand
{
  private bool _warnOnce;

  public RunDebugCodeCommand(IScriptObject scriptObj) : base(scriptObj, BuildKind.Debug) { }

  public override void OnStateChanged(CodeEditor rce)
  {
    Enabled = !rce.IsExecuting;

    var code = rce.ActiveCode;
    if (code is not null)
    {
      Enabled &= code.CanDebug;
      if (Enabled && !_warnOnce)
      {
        rce.NotifyInfo("Debugging Grasshopper Draw methods are not supported on macOS");
        _warnOnce = true;
      }
    }
  }
}
