/*
 * Base types for debugger commands that run against an RCD and compute their own Enabled flag from
 * it, with two variants that gate on the shared RCD.State.
 */
namespace RhinoCodeEditor.Debugger.Commands
{
  using RhinoCodeEditor.Commands;

  abstract class DebuggerCommand : BaseCommand
  {
    public abstract void ExecuteWith(RCD rcd);

    public virtual void UpdateState(RCD rcd)
    {
      // If there is no active code, or it has no Code, the command is disabled.
      var code = rcd.ActiveCode?.Code;
      if (code != null)
        Enabled =
          code.HasDebugControls &&
          !code.IsExecuting;
      else
        Enabled = false;
    }
  }

  abstract class WithDebuggerPausedCommand : DebuggerCommand
  {
    public override void UpdateState(RCD rcd)
    {
      // Reads the static RCD.State, so neither the rcd argument nor the active code affects the
      // result.
      Enabled = RCDState.Paused == RCD.State;
    }
  }

  abstract class WithDebuggerReadyCommand : DebuggerCommand
  {
    public override void UpdateState(RCD rcd)
    {
      base.UpdateState(rcd);
      // The base rules must hold and, in addition, the state must be Stopped.
      Enabled &= RCDState.Stopped == RCD.State;
    }
  }
}
