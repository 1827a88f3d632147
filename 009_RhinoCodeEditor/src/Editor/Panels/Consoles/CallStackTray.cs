/*
 * Console tray for the debugger call stack, with a header button for the context-locking command
 * and a title that carries the current item count. View loads a code's debug state through ViewRun
 * and then the view. OnDebugUpdated refreshes a view that is already shown. Both then reapply the
 * locked-context markers and recount the title.
 */
using System.Collections.Generic;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;
using Rhino.UI;
using RhinoCodeEditor.Debugger.Views;
using RhinoCodeEditor.Editor.Commands;

namespace RhinoCodeEditor.Editor.Panels.Consoles;

internal sealed class CallStackTray : BaseConsoleDebuggerTray<CallStackView>
{
    #region Properties

    public override ConsoleTray TrayType => ConsoleTray.CallStack;

    #endregion

    #region Constructors

    public CallStackTray(ICommands cmds, CodeEditorLaunchOptions options)
        : base(cmds, Localization.LocalizeString("Call Stack", 390), options, true)
    {
        // Both go in at index 0, so the locking button ends up left of the separator.
        m_header.LeftTray.InsertSeparatorToTray(0, true);
        m_header.LeftTray.InsertToTray(0, cmds.Find<ToggleLockingContextsCommand>().CreateButton(true), false);
    }

    #endregion

    #region Methods

    public void RefreshLocksVisibility(bool showLocks)
    {
        m_view.RefreshLocksVisibility(showLocks);
    }

    public void View(
        Code code,
        IEnumerable<ContextIdentity> lockedContexts,
        bool showLocks)
    {
        // Only a full View runs ViewRun; OnDebugUpdated skips it and goes straight to the view's
        // update.
        ViewRun(code.DebugControls);
        DebugView.View(code, code.DebugControls);
        DebugView.RefreshLocks(lockedContexts, showLocks);
        ResetTitle();
    }

    public void OnDebugUpdated(
        Code code,
        IEnumerable<ContextIdentity> lockedContexts,
        bool showLocks)
    {
        DebugView.OnDebugUpdated(code, code.DebugControls);
        DebugView.RefreshLocks(lockedContexts, showLocks);
        ResetTitle();
    }

    private void ResetTitle()
    {
        // Example: three entries in DebugView give the localized form of "Call Stack (3 Items)".
        // This is called after every View and update so the count stays current.
        Title = string.Format(Localization.LocalizeString("Call Stack ({0} Items)", 751), DebugView.Count);
    }

    #endregion
}
