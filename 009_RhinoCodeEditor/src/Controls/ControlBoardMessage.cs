using Eto.Drawing;
using Eto.Forms;
using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor.Controls;

/// <summary>
/// A message drawn centred on a control board, in the colour of its kind; with a value (0 to 1)
/// a bar of that share of the width is drawn along the bottom.
/// </summary>
internal class ControlBoardMessage : ControlBoardProgress
{
    private Color _color = Colors.Black;
    private readonly Font _font = SystemFonts.Default();

    public ControlBoardMessage(ControlBoardMessageKind kind, string message, float? value = null)
    {
        Kind = kind;
        Message = message ?? string.Empty;
        Value = value;
    }

    public float? Value { get; }

    public ControlBoardMessageKind Kind { get; }

    public string Message { get; }

    public override void UpdateTheme()
    {
        base.UpdateTheme();
        Theme theme = ThemeRegistry.ActiveTheme;
        _color = Kind switch
        {
            ControlBoardMessageKind.Ok => theme.MessageOkColor,
            ControlBoardMessageKind.Information => theme.MessageInfoColor,
            ControlBoardMessageKind.Warning => theme.MessageWarningColor,
            _ => theme.MessageErrorColor,
        };
    }

    public override void Draw(Graphics graphics, RectangleF bounds, Padding padding, Padding border)
    {
        SizeF size = graphics.MeasureString(_font, Message);
        graphics.DrawText(_font, _color, (bounds.Width - size.Width) / 2f, (bounds.Height - size.Height) / 2f, Message);
        if (Value is float value)
            graphics.FillRectangle(_color, new RectangleF(bounds.X, bounds.Bottom - border.Bottom - 2, bounds.Width * Math.Min(1f, Math.Max(0f, value)), 2));
        DrawBorders(graphics, bounds, border);
    }
}
