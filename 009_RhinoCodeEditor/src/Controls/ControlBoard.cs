/*
 * Lays out a bar as a one-row table: a left panel, an empty stretching cell, and a right panel.
 * Each panel shows one tray at a time from its own list. Behind that row the board paints a fill
 * colour and a canvas object that draws a message or progress across the bar. The board forwards
 * its size and its mouse move, leave and release events to the canvas, and repaints after a move
 * or leave. Trays are made with CreateLeftTray or CreateRightTray, which add them to the lists
 * that spacing and theme updates walk, and are then shown by index.
 */
using System.Collections.Generic;
using Eto.Drawing;
using Eto.Forms;
using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor.Controls;

/// <summary>
/// A bar with a set of trays on each side (one of each shown at a time) and a canvas drawn in
/// the space between them.
/// </summary>
internal class ControlBoard : Drawable
{
    /// <summary>
    /// Holds every tray made for each side, shown or not. Spacing and theme changes reach all of
    /// them, while each panel shows only the one chosen.
    /// </summary>
    private readonly List<ControlBoardTray> _leftTrays = new List<ControlBoardTray>();
    private readonly List<ControlBoardTray> _rightTrays = new List<ControlBoardTray>();
    private readonly Panel _left = new Panel();
    private readonly Panel _right = new Panel();
    /// <summary>
    /// Kept so that LeftTrayFit can switch whether the left cell takes the spare width.
    /// </summary>
    private readonly TableCell _leftCell;
    private ControlBoardProgress _canvas = new ControlBoardProgress();
    private Color _background = Colors.Transparent;
    /// <summary>
    /// When set, this colour is painted instead of the theme's tray colour.
    /// </summary>
    protected Color? m_fillColor;
    private int _leftSpacing;
    private int _rightSpacing;

    public event EventHandler<MouseEventArgs> Clicked;

    public ControlBoard()
    {
        // The first tray of each side is made and shown here, so LeftTray and RightTray are index
        // 0 from the start.
        _leftCell = new TableCell(_left);
        LeftTray = CreateLeftTray();
        RightTray = CreateRightTray();
        _left.Content = LeftTray;
        _right.Content = RightTray;
        // The empty middle cell scales and pushes the right panel to the far edge. The canvas
        // paints under this whole row.
        Content = new TableLayout(new TableRow(_leftCell, new TableCell(null, true), _right));
    }

    public ControlBoardTray LeftTray { get; private set; }

    public ControlBoardTray RightTray { get; private set; }

    /// <summary>
    /// The left tray takes all the width the right tray leaves (a search field across the bar).
    /// </summary>
    public bool LeftTrayFit
    {
        get => _leftCell.ScaleWidth;
        set => _leftCell.ScaleWidth = value;
    }

    public int TopBorderThickness { get; set; }

    public int BottomBorderThickness { get; set; }

    public bool DisplayPointerCursor
    {
        get => Cursor == Cursors.Pointer;
        set => Cursor = value ? Cursors.Pointer : Cursors.Default;
    }

    public int LeftTraysPadding
    {
        get => _left.Padding.Left;
        // Setting this replaces the whole padding, so only the left side is padded. The same value
        // insets the canvas when painting.
        set => _left.Padding = new Padding(value, 0, 0, 0);
    }

    public int RightTraysPadding
    {
        get => _right.Padding.Right;
        set => _right.Padding = new Padding(0, 0, value, 0);
    }

    public int LeftTraysSpacing
    {
        get => _leftSpacing;
        set
        {
            _leftSpacing = value;
            // The new spacing is applied to trays already made; trays made later get it through
            // CreateTray.
            _leftTrays.ForEach(tray => tray.Spacing = value);
        }
    }

    public int RightTraysSpacing
    {
        get => _rightSpacing;
        set
        {
            _rightSpacing = value;
            _rightTrays.ForEach(tray => tray.Spacing = value);
        }
    }

    public ControlBoardTray CreateLeftTray() => CreateTray(_leftTrays, LeftTraysSpacing);

    public ControlBoardTray CreateRightTray() => CreateTray(_rightTrays, RightTraysSpacing);

    /// <summary>
    /// Shows the left tray at <paramref name="index"/>; an index past the trays made shows none.
    /// </summary>
    public void SetLeftTray(ushort index) => _left.Content = LeftTray = index < _leftTrays.Count ? _leftTrays[index] : null;

    /// <summary>
    /// A ushort keeps indexes non-negative. Past the end, RightTray becomes null and the panel
    /// shows nothing.
    /// </summary>
    public void SetRightTray(ushort index) => _right.Content = RightTray = index < _rightTrays.Count ? _rightTrays[index] : null;

    /// <summary>
    /// The int is cast, so a negative value wraps to a large ushort and shows no tray: -1 becomes
    /// 65535.
    /// </summary>
    public void SetRightTray(int index) => SetRightTray((ushort)index);

    public void RemoveLeftTray(ushort index)
    {
        if (index >= _leftTrays.Count)
            return;
        // When the tray on view is removed, tray 0 is shown in its place before the list shrinks.
        // Later trays each move down one index.
        if (LeftTray == _leftTrays[index])
            SetLeftTray(0);
        _leftTrays.RemoveAt(index);
    }

    public void SetCanvas(ControlBoardProgress canvas)
    {
        // Null restores a plain canvas that only draws borders; Clear relies on this.
        _canvas = canvas ?? new ControlBoardProgress();
        // The new canvas is themed and sized at once, so it does not wait for the next theme
        // change or resize.
        if (ThemeRegistry.ActiveTheme != null)
            _canvas.UpdateTheme();
        _canvas.Fit(Size);
        Invalidate();
    }

    public virtual void Clear() => SetCanvas(null);

    public void ShowProgress(ControlBoardProgress progress) => SetCanvas(progress);

    public void ShowProgress(ControlBoardMessageKind kind, string message) => SetCanvas(new ControlBoardMessage(kind, message));

    public void ShowProgress(ControlBoardMessageKind kind, float value, string message) => SetCanvas(new ControlBoardMessage(kind, message, value));

    public void ClearProgress() => Clear();

    public virtual void UpdateTheme()
    {
        Theme theme = ThemeRegistry.ActiveTheme;
        _background = theme.TrayColor;
        foreach (ControlBoardTray tray in _leftTrays)
            tray.UpdateTheme();
        foreach (ControlBoardTray tray in _rightTrays)
            tray.UpdateTheme();
        _canvas.UpdateTheme();
        Invalidate();
    }

    protected override void OnSizeChanged(EventArgs e)
    {
        base.OnSizeChanged(e);
        _canvas.Fit(Size);
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);
        RectangleF bounds = new RectangleF(PointF.Empty, Size);
        e.Graphics.FillRectangle(m_fillColor ?? _background, bounds);
        // The side paddings inset the canvas to match the trays, and the top and bottom border
        // thicknesses become the lines the canvas draws.
        _canvas.Draw(e.Graphics, bounds, new Padding(LeftTraysPadding, 0, RightTraysPadding, 0), new Padding(0, TopBorderThickness, 0, BottomBorderThickness));
        // An animated canvas keeps the board repainting: each paint queues another Invalidate
        // until HasFrames turns false.
        if (_canvas.HasFrames)
            Application.Instance.AsyncInvoke(Invalidate);
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
        base.OnMouseMove(e);
        _canvas.MouseMove(e);
        Invalidate();
    }

    protected override void OnMouseLeave(MouseEventArgs e)
    {
        base.OnMouseLeave(e);
        _canvas.MouseLeave(e);
        Invalidate();
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
        base.OnMouseUp(e);
        _canvas.MouseUp(e);
        // Fires on every mouse release over the board, after the canvas has seen it; HeaderedPanel
        // listens here for header clicks.
        Clicked?.Invoke(this, e);
    }

    private static ControlBoardTray CreateTray(List<ControlBoardTray> trays, int spacing)
    {
        // A new tray takes its side's current spacing.
        var tray = new ControlBoardTray { Spacing = spacing };
        trays.Add(tray);
        return tray;
    }
}
