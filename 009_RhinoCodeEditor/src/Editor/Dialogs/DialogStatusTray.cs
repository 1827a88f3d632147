using RhinoCodeEditor.Controls;
using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor.Editor.Dialogs;

/// <summary>
/// The status tray along the bottom of a dialog: its messages, progress and language loading.
/// With a top border it is drawn apart from the dialog's content above it.
/// </summary>
internal sealed class DialogStatusTray : StatusTray
{
    public DialogStatusTray(RCE rce, bool topBorder)
    {
        TopBorderThickness = topBorder ? 1 : 0;
        Height = Theme.TrayHeight;
    }
}
