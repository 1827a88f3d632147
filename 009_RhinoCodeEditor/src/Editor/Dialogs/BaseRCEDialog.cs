/*
 * Base for the editor's dialogs: it keeps the editor it was built with and sends style updates to
 * a theme hook that is empty here and can be overridden.
 */
using Eto.Forms;
using RhinoCodeEditor.Controls;
using RhinoCodeEditor.Dialogs;

namespace RhinoCodeEditor.Editor.Dialogs;

class BaseRCEDialog : BaseDialog, IStyledControl
{
    public StyleScope StyleScope { get; protected set; } = StyleScope.Theme;
    protected RCE m_rce;

    public BaseRCEDialog(RCE rce) : base(rce)
    {
        m_rce = rce;
    }

    public override void UpdateTheme()
    {
    }

    public virtual void UpdateStyle(RCE b)
    {
        UpdateTheme();
    }

    protected static async Task EnsureInternetAccess(StatusTray statusTray)
    {
        // First check if we have internet connection
        if (await RCE.IsInternetConnectedAsync())
        {
            return;
        }
        // This runs only when offline, and the method still returns normally, so callers get a
        // warning rather than an exception.
        statusTray.ShowMessage(ControlBoardMessageKind.Warning, "Internet access is required");
    }
}
