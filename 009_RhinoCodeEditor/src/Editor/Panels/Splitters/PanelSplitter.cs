/*
 * Splitter that holds a tab tray on one side and another control on the other, and can collapse
 * the tray to its bar or restore an earlier size. The tray side is the fixed panel, so
 * RelativePosition tracks the tray's size. The tray's minimum is the bar's width or height, or 0
 * when the bar is compact. Toggling is ignored until the bar first resizes or changes compactness.
 * Expanded fires when the user drags a collapsed tray, and Reduced fires when a drag ends below
 * twice the bar size.
 */
using System;
using Eto.Forms;
using RhinoCodeEditor.Controls;
using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor.Editor.Panels.Splitters;

/// <summary>
/// A <see cref="Splitter" /> that has specific functionality for showing/hiding target <see cref="TabTray" /> controls.
/// </summary>
internal abstract class PanelSplitter<TTabTray> : BaseSplitter where TTabTray : TabTray
{
    #region Events

    public event PanelSplitterHandler Expanded;

    public event PanelSplitterHandler Reduced;

    #endregion

    #region Properties

    public PanelSplitterTabTray TabTray { get; }

    public int MinTargetSize { get; }

    /// <summary>
    /// Turning this off also disables the tray, and OnPositionChanging then cancels every user move
    /// of the splitter.
    /// </summary>
    public bool CanSplit
    {
        get => _splitterEnabled;
        set
        {
            _splitterEnabled = value;
            _tabTray.Enabled = value;
        }
    }

    #endregion

    #region Constructors

    public PanelSplitter(
        PanelSplitterTabTray tabTrayPanel,
        BasePanelSplitterTabTray<TTabTray> tabTray,
        Control other,
        int minSize, int otherMinSize)
    {
        TabTray = tabTrayPanel;
        SplitterWidth = Theme.SplitterGrabBarWidth;
        MinTargetSize = minSize;
        // Starts with the tray side at position 0; TriggerReady sets it there again on the bar's
        // first size change.
        RelativePosition = 0;
        _tabTray = tabTray;

        switch (tabTrayPanel)
        {
            case PanelSplitterTabTray.Panel1:
                Panel1 = tabTray;
                Panel2 = other;
                FixedPanel = SplitterFixedPanel.Panel1;
                Panel1MinimumSize = minSize;
                Panel2MinimumSize = otherMinSize;
                break;
            case PanelSplitterTabTray.Panel2:
                Panel1 = other;
                Panel2 = tabTray;
                FixedPanel = SplitterFixedPanel.Panel2;
                Panel1MinimumSize = otherMinSize;
                Panel2MinimumSize = minSize;
                break;
        }

        tabTray.TrayBar.CompactChanged += OnPanelCompactChanged;
        tabTray.TrayBar.SizeChanged += OnPanelSizeChanged;
    }

    #endregion

    #region Methods

    public virtual void ToggleTarget(bool expand)
    {
        // Requests made before readiness, or for the state already applied, change nothing. The
        // first ready request always passes because _expandState starts null.
        if (!_isReadyAndRecording)
            return;

        if (_expandState != null && expand == _expandState)
            return;

        // Detached so the programmatic moves below don't raise Expanded. Only the collapse branch
        // reattaches it, so Expanded can only come from dragging a collapsed tray.
        PositionChanged -= OnSplitterMoving;

        var tabTrayMinimumSize = SetTabTrayMinSize();

        if (expand)
        {
            _lastSplitterPosition ??= MinTargetSize;

            // Restores the saved size only if it exceeds twice the bar size. With a 30-pixel bar,
            // a saved 50 falls back to MinTargetSize, while a saved 80 is restored.
            if (_isReadyAndRecording && _lastSplitterPosition > tabTrayMinimumSize * 2)
                RelativePosition = _lastSplitterPosition.Value;

            else
                RelativePosition = MinTargetSize;

            SetTabTrayMinSize();

            _expandState = true;
        }
        else
        {
            _expandState = false;

            if (_isReadyAndRecording)
                _lastSplitterPosition = _lastSplitterPosition.HasValue ? RelativePosition : MinTargetSize;

            SetTabTrayMinSize();

            RelativePosition = tabTrayMinimumSize;

            PositionChanged += OnSplitterMoving;
        }
    }

    public virtual void RemoveTargets()
    {
        PositionChanged -= OnSplitterMoving;
        Panel1 = null;
        Panel2 = null;
    }

    protected override void OnPositionChanging(SplitterPositionChangingEventArgs e)
    {
        e.Cancel = !CanSplit;
        base.OnPositionChanging(e);
    }

    protected override void OnPositionChangeCompleted(EventArgs e)
    {
        base.OnPositionChangeCompleted(e);
        var minTabTraySize = GetTabTrayMinSize();

        // A drag that ends under twice the bar size, for example at 45 with a 30-pixel bar, raises
        // Reduced.
        if (RelativePosition < minTabTraySize * 2)
            Reduced?.Invoke();
    }

    #endregion

    #region Event Handlers

    private void OnSplitterMoving(object sender, EventArgs e)
    {
        Expanded?.Invoke();
    }

    private void OnPanelCompactChanged(object sender, EventArgs e)
    {
        _isReadyAndRecording = true;

        var minTabTraySize = SetTabTrayMinSize();

        // While collapsed, snaps the tray to the new minimum (0 for a compact bar) without raising
        // Expanded.
        if (_expandState.HasValue && !_expandState.Value)
        {
            PositionChanged -= OnSplitterMoving;
            RelativePosition = minTabTraySize;
            PositionChanged += OnSplitterMoving;
        }
    }

    private void OnPanelSizeChanged(object sender, EventArgs e)
    {
        ((Control)sender).SizeChanged -= OnPanelSizeChanged;
        TriggerReady();
    }

    #endregion

    #region Utilitiies

    private void TriggerReady()
    {
        _isReadyAndRecording = true;

        SetTabTrayMinSize();

        RelativePosition = 0;
    }

    private int GetTabTrayMinSize()
    {
        if (_tabTray.TrayBar.Compact)
            return 0;

        // Horizontal orientation lays the panels side by side, so the bar's width limits the size;
        // otherwise its height does.
        return Orientation == Orientation.Horizontal ? _tabTray.TrayBar.Width : _tabTray.TrayBar.Height;
    }

    private int SetTabTrayMinSize()
    {
        var minSize = GetTabTrayMinSize();

        switch (TabTray)
        {
            case PanelSplitterTabTray.Panel1:
                Panel1MinimumSize = minSize;
                break;
            case PanelSplitterTabTray.Panel2:
                Panel2MinimumSize = minSize;
                break;
        }

        return minSize;
    }

    #endregion

    #region Fields

    private bool _isReadyAndRecording;
    /// <summary>
    /// Null until the first applied toggle, then true for expanded and false for collapsed.
    /// </summary>
    private bool? _expandState;
    private double? _lastSplitterPosition;
    private readonly BasePanelSplitterTabTray<TTabTray> _tabTray;
    private bool _splitterEnabled = true;

    #endregion
}
