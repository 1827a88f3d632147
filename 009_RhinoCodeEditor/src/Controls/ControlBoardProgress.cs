using Eto.Drawing;
using Eto.Forms;
using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor.Controls;

/// <summary>
/// What a control board draws between its side trays: a progress, a message or a board of its own.
/// The board passes its size, paint and mouse events on.
/// </summary>
internal class ControlBoardProgress
{
    protected Color m_borderColor = Colors.Gray;
    protected Size m_size = Size.Empty;

    /// <summary>
    /// True while an animation still has frames to draw; the board keeps repainting until then.
    /// </summary>
    public virtual bool HasFrames => false;

    public virtual void Fit(Size size) => m_size = size;

    public virtual void Draw(Graphics graphics, RectangleF bounds, Padding padding, Padding border) => DrawBorders(graphics, bounds, border);

    public virtual void UpdateTheme() => m_borderColor = ThemeRegistry.ActiveTheme.BorderColor;

    protected void DrawBorders(Graphics graphics, RectangleF bounds, Padding border)
    {
        if (border.Top > 0)
            graphics.FillRectangle(m_borderColor, new RectangleF(bounds.X, bounds.Y, bounds.Width, border.Top));
        if (border.Bottom > 0)
            graphics.FillRectangle(m_borderColor, new RectangleF(bounds.X, bounds.Bottom - border.Bottom, bounds.Width, border.Bottom));
    }

    internal void MouseMove(MouseEventArgs e) => OnMouseMove(e);

    internal void MouseLeave(MouseEventArgs e) => OnMouseLeave(e);

    internal void MouseUp(MouseEventArgs e) => OnMouseUp(e);

    protected virtual void OnMouseMove(MouseEventArgs e) { }

    protected virtual void OnMouseLeave(MouseEventArgs e) { }

    protected virtual void OnMouseUp(MouseEventArgs e) { }
}
