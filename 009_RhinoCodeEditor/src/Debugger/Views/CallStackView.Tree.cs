/*
 * Shows the frames of the current thread on each debugger update and empties on stop. A hidden
 * first column marks frames whose context is in the locked set, and RefreshLocks replaces that set
 * and redraws. While locks are shown, a double-click on a row reports the frame's context through
 * ContextLockToggled, so the owner can toggle it and call RefreshLocks back.
 */
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Execution.Debugging;

namespace RhinoCodeEditor.Debugger.Views;

/// <summary>
/// The frames of the paused thread, the current first: line, source and context. Contexts the
/// debugger keeps locked are marked when locks are shown.
/// </summary>
class CallStackView : DebuggerView
{
    private ExecThread _thread;
    private HashSet<ContextIdentity> _locked = new HashSet<ContextIdentity>();
    private bool _showLocks;

    public event CallStackViewStackFrameSelectionChanged StackFrameSelectionChanged;

    /// <summary>
    /// Raised with a frame's context when its row is double-clicked while locks are shown.
    /// </summary>
    public event CallStackViewContextLockToggled ContextLockToggled;

    public CallStackView() : base("Locked", "Line", "Context", "Source")
    {
        // Stays hidden until RefreshLocksVisibility turns locks on.
        m_grid.Columns[0].Visible = false;
        m_grid.CellDoubleClick += OnCellDoubleClick;
    }

    public override void OnDebugUpdated(IDebugControls controls)
    {
        _thread = controls.Results.CurrentThread;
        ShowFrames();
    }

    public override void OnDebugStopped(IDebugControls controls) => Clear();

    public void RefreshLocks(IEnumerable<ContextIdentity> lockedContexts, bool showLocks)
    {
        // A null sequence counts as no locked contexts.
        _locked = new HashSet<ContextIdentity>(lockedContexts ?? Enumerable.Empty<ContextIdentity>());
        RefreshLocksVisibility(showLocks);
        ShowFrames();
    }

    public void RefreshLocksVisibility(bool showLocks)
    {
        _showLocks = showLocks;
        m_grid.Columns[0].Visible = showLocks;
    }

    protected override void OnSelectionChanged()
    {
        // Passes the thread kept from the last update along with the frame, which is null when no
        // row is selected.
        StackFrameSelectionChanged?.Invoke(_thread, SelectedRow?.Tag as ExecFrame);
    }

    private void OnCellDoubleClick(object sender, GridCellMouseEventArgs e)
    {
        if (_showLocks && e.Item is TreeGridItem { Tag: ExecFrame frame })
            ContextLockToggled?.Invoke(frame.ContextId);
    }

    private void ShowFrames()
    {
        // With no thread yet, or a thread whose frames are null, the grid is emptied.
        var frames = _thread?.Frames ?? Enumerable.Empty<ExecFrame>();
        ShowRows(frames.Select(f => new TreeGridItem(
            _showLocks && _locked.Contains(f.ContextId) ? "locked" : string.Empty,
            f.LineNumber.ToString(),
            f.ContextId?.Name ?? string.Empty,
            f.Uri?.ToString() ?? string.Empty) { Tag = f }));
    }
}
