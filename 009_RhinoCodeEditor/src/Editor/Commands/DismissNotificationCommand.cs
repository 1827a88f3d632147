/*
 * Command that clears the active state's notification; it declares a state scope of current-state
 * and active-notification changes and enables itself only while a notification exists.
 */
using Rhino.UI;
using RhinoCodeEditor.Attributes;
using static RhinoCodeEditor.Editor.StateScope;

namespace RhinoCodeEditor.Editor.Commands;

[CommandId("editor.dismissNotification", Keys.None, @native: true, ignoreKeys: true)]
internal sealed class DismissNotificationCommand : WithInitCommand
{
    public override StateScope StateScope { get; protected set; } = CurrentStateChange
        | ActiveNotificationChange;

    public DismissNotificationCommand()
    {
        Title = LocalizeString("Dismiss Notification", 198);
        Description = LocalizeString("Clear active notification", 199);
    }

    public override Task ExecuteWith(RCE rce)
    {
        rce.ActiveState.DismissNotification();

        return Task.CompletedTask;
    }

    public override void UpdateState(RCE rce)
    {
        base.UpdateState(rce);

        // &= means a pending notification alone cannot enable the command; the base UpdateState
        // must also have left Enabled true.
        Enabled &= rce.ActiveState.HasNotification;
    }
}
