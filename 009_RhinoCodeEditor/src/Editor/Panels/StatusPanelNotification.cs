using RhinoCodeEditor.Controls;
using RhinoCodeEditor.Editor.Commands;

namespace RhinoCodeEditor.Editor.Panels
{
    /// <summary>
    /// The editor's notification on the status bar, in the colour of its kind; clicking it
    /// dismisses it.
    /// </summary>
    internal sealed class StatusPanelNotification : ControlBoardMessage
    {
        private readonly DismissNotificationCommand _dismiss;

        public StatusPanelNotification(Notification notification, DismissNotificationCommand dismiss)
            : base(notification.NotificationKind, notification.Message)
        {
            _dismiss = dismiss;
        }

        protected override void OnMouseUp(Eto.Forms.MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (_dismiss.Enabled)
                _dismiss.Execute();
        }
    }
}
