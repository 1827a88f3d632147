using Eto.Drawing;
using Rhino.Runtime.Code.Languages;
using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor.Controls;

/// <summary>
/// The control board along the bottom of a window: messages and a run colour for its state.
/// </summary>
internal class StatusTray : ControlBoard
{
    public static Color DebugTrayColor => ThemeRegistry.ActiveTheme.MessageDebugColor;

    public static Color ProfileTrayColor => ThemeRegistry.ActiveTheme.MessageProfileColor;

    public void ShowMessage(ControlBoardMessageKind kind, string message) => ShowProgress(kind, message);

    public void ClearMessage() => Clear();

    public StatusTrayLanguageStatusResponder CreateStatusResponder(LanguageSpec spec) => new StatusTrayLanguageStatusResponder(this, spec);

    public void ShowColor(Color color)
    {
        m_fillColor = color;
        Invalidate();
    }

    public void ClearColor()
    {
        m_fillColor = null;
        Invalidate();
    }
}
