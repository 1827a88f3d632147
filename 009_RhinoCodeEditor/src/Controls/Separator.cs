using Eto.Drawing;
using Eto.Forms;
using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor.Controls;

/// <summary>
/// A one-pixel line in the theme's border colour, vertical between tray items or horizontal
/// between rows.
/// </summary>
internal class Separator : Drawable, IThemedControl
{
    private readonly bool _vertical;
    private Color _color = Colors.Gray;

    public Separator(bool vertical)
    {
        _vertical = vertical;
        if (vertical)
            Width = 1;
        else
            Height = 1;
    }

    public void UpdateTheme()
    {
        _color = ThemeRegistry.ActiveTheme.BorderColor;
        Invalidate();
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);
        e.Graphics.FillRectangle(_color, new RectangleF(PointF.Empty, Size));
    }
}
