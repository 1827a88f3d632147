/*
 * Two toggles for debugger view settings held in the editor's active state. Each one flips its
 * value when executed, and on update it sets Highlighted to match that value after the base check
 * that the editor is past initializing. The first flips the flag for showing context locks. The
 * second switches the pause-on-exception policy between Never and Uncaught.
 */
using Rhino.Runtime.Code.Execution.Debugging;
using RhinoCodeEditor.Attributes;

namespace RhinoCodeEditor.Editor.Commands;

/// <summary>
/// Shows or hides the contexts that lock each frame in the call stack tray.
/// </summary>
[CommandId("rhinocode.editor.toggleLockingContexts")]
internal sealed class ToggleLockingContextsCommand : WithInitCommand
{
    public override StateScope StateScope { get; protected set; } = StateScope.CurrentStateChange | StateScope.DebuggerViewChanged;

    public ToggleLockingContextsCommand()
    {
        Title = L("Toggle Locking Contexts");
        Description = L("Show the contexts locking each frame");
    }

    public override Task ExecuteWith(RCE rce)
    {
        rce.ActiveState.ShowContextLocks = !rce.ActiveState.ShowContextLocks;
        return Task.CompletedTask;
    }

    public override void UpdateState(RCE rce)
    {
        base.UpdateState(rce);
        Highlighted = rce.ActiveState.ShowContextLocks;
    }
}

/// <summary>
/// Switches the debugger between not pausing on exceptions and pausing on uncaught ones.
/// </summary>
[CommandId("rhinocode.editor.togglePauseOnException")]
internal sealed class TogglePauseOnExceptionPolicyCommand : WithInitCommand
{
    public override StateScope StateScope { get; protected set; } = StateScope.CurrentStateChange | StateScope.PauseOnExceptionPolicyChanged;

    public TogglePauseOnExceptionPolicyCommand()
    {
        Title = L("Toggle Pause On Exception");
        Description = L("Pause debugging on uncaught exceptions");
    }

    public override Task ExecuteWith(RCE rce)
    {
        // Never becomes Uncaught, and any other policy becomes Never; for example, Uncaught
        // becomes Never.
        rce.ActiveState.SetPauseOnExceptionPolicy(
            rce.ActiveState.PauseOnExceptionPolicy == DebugPauseOnExceptionPolicy.Never
                ? DebugPauseOnExceptionPolicy.Uncaught
                : DebugPauseOnExceptionPolicy.Never);
        return Task.CompletedTask;
    }

    public override void UpdateState(RCE rce)
    {
        // The base call sets Enabled from the initialization state; the highlight below does not
        // depend on it.
        base.UpdateState(rce);
        // Highlighted for any policy other than Never, which is exactly the case in which the next
        // run switches it to Never.
        Highlighted = rce.ActiveState.PauseOnExceptionPolicy != DebugPauseOnExceptionPolicy.Never;
    }
}
