/*
 * A narrow white panel that draws one small triangular marker per input and per output of an
 * ICode, along a thin grey vertical line near its right edge. Preview stores the code's parameters
 * and invalidates the control, and OnPaint then draws input markers downward from the top and
 * output markers upward from the bottom.
 */
using System.Collections.Generic;
using System.Linq;
using Eto.Drawing;
using Eto.Forms;
using Rhino.Runtime.Code;

namespace RhinoCodeEditor.Editor.Panels.Codes.Previews;

sealed class ParamsPreview : Drawable
{
    /// <summary>
    /// Starting as empty arrays means a paint before Preview draws only the grey line.
    /// </summary>
    private Param[] _i = [];
    private Param[] _o = [];

    private const int DOTSIZE = 8;
    private const int DOTHALFSIZE = 4;
    private const int DOTBORDERSIZE = 1;

    public ParamsPreview()
    {
        Width = 100;

        BackgroundColor = Colors.White;
    }

    public void Preview(ICode code)
    {
        _i = code.Inputs.ToArray();
        _o = code.Outputs.ToArray();

        Invalidate();
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);

        // Positions come from the whole control, so a partial repaint lays out the same as a full
        // one.
        Rectangle rect = new(0, 0, Width, Height);
        Graphics g = e.Graphics;

        {
            var itemIn = _i.Select(p => new KeyValuePair<string, string>(p.Name, GetParamTypeId(p))).ToArray();
            var itemOut = _o.Select(p => new KeyValuePair<string, string>(p.Name, GetParamTypeId(p))).ToArray();
        }

        Point tr = new(rect.TopRight.X - DOTSIZE, rect.TopRight.Y);
        Point br = new(rect.BottomRight.X - DOTSIZE, rect.BottomRight.Y);

        using (Pen pen = new(Brushes.LightGrey, DOTBORDERSIZE))
            g.DrawLine(pen, tr, br);

        // With the default width of 100, markers start at x = 88 and their tips reach 94.4,
        // crossing the line at x = 92.
        int xx = rect.Width - DOTSIZE - DOTHALFSIZE;
        int yy = DOTSIZE * 2;
        Font font = SystemFonts.Default(9);
        Size sizeX = (Size)g.MeasureString(font, "X");
        
        foreach (Param item in _i)
        {
            DrawParamDot(g, xx, yy);
            // Each row advances by the font's "X" height plus 12, and the first row sits at y =
            // 16.
            yy += sizeX.Height + DOTSIZE + DOTHALFSIZE;
        }

        // Outputs are laid out mirrored, from 16 pixels above the bottom and moving up.
        yy = rect.Height - DOTSIZE * 2;

        foreach (Param item in _o)
        {
            DrawParamDot(g, xx, yy);
            yy -= sizeX.Height + DOTSIZE + DOTHALFSIZE;
        }
    }

    private void DrawParamDot(Graphics g, int x, int y)
    {
        // Builds a right-pointing triangle with an 8-pixel vertical back edge and its tip 6.4
        // pixels right at mid-height, filled white under a black 1-pixel outline.
        GraphicsPath p = new();
        p.AddLine(x, y, x, y + DOTSIZE);
        p.AddLine(x, y + DOTSIZE, x + DOTHALFSIZE * 1.6f, y + DOTHALFSIZE);
        p.AddLine(x + DOTHALFSIZE * 1.6f, y + DOTHALFSIZE, x, y);

        g.FillPath(Brushes.White, p);

        using (Pen pen = new(Brushes.Black, DOTBORDERSIZE))
            g.DrawPath(pen, p);
    }

    private string GetParamTypeId(Param p)
    {
        if (p.ValueType != ParamType.Any)
            return ParamType.GetTypeRepr(p.ValueType.Type, true);

        return string.Empty;
    }
}
