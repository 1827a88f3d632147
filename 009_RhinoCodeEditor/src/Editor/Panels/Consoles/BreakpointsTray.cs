/*
 * Console tray for the debugger's breakpoints view, titled with the localized "Breakpoints"
 * string. Its header gets buttons for the breakpoint commands and for the pause-on-exception
 * policy.
 */
using Eto.Forms;
using Rhino.UI;
using RhinoCodeEditor.Debugger.Views;
using RhinoCodeEditor.Editor.Commands;
using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor.Editor.Panels.Consoles;

internal sealed partial class BreakpointsTray : BaseConsoleDebuggerTray<BreakpointsView>
{
    #region Properties

    public override ConsoleTray TrayType => ConsoleTray.Breakpoints;

    #endregion

    #region Constructors

    public BreakpointsTray(ICommands cmds, CodeEditorLaunchOptions options)
    : base(cmds, Localization.LocalizeString("Breakpoints", 389), options, false)
    {
        // Each item is inserted at index 0 and pushes earlier items right. The final left-to-right
        // order is ToggleSelectedBreakpoints, ToggleBreakpoints, ClearBreakpoints, a separator,
        // TogglePauseOnExceptionPolicy, then another separator.
        m_header.LeftTray.InsertSeparatorToTray(0, true);
        m_header.LeftTray.InsertToTray(0, cmds.Find<TogglePauseOnExceptionPolicyCommand>().CreateButton(true), false);
        m_header.LeftTray.InsertSeparatorToTray(0, true);

        m_header.LeftTray.InsertToTray(0, cmds.Find<ClearBreakpointsCommand>().CreateButton(true), false);
        m_header.LeftTray.InsertToTray(0, cmds.Find<ToggleBreakpointsCommand>().CreateButton(true), false);
        m_header.LeftTray.InsertToTray(0, cmds.Find<ToggleSelectedBreakpointsCommand>().CreateButton(true), false);
    }

    /// <summary>
    /// Empty override, so this tray takes no action here when given debug controls.
    /// </summary>
    protected override void ViewRun(Rhino.Runtime.Code.Execution.Debugging.IDebugControls controls)
    {
    }

    #endregion
}
