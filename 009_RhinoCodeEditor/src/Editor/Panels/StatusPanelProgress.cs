using Rhino.Runtime.Code.Execution;
using RhinoCodeEditor.Controls;
using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor.Editor.Panels
{
    /// <summary>
    /// What the status bar shows while a code runs, is debugged or profiled: the bar in the colour
    /// of the run with a light band sweeping across it, for as long as the run lasts.
    /// </summary>
    internal sealed class StatusPanelProgress : ControlBoardProgress
    {
        private const float BAND = 0.2f;
        private readonly BuildKind _kind;
        private readonly Caret _sweep = new Caret();
        private Color _color = Colors.Gray;
        private Color _band = Colors.White;

        public StatusPanelProgress(BuildKind kind) => _kind = kind;

        public override bool HasFrames => true;

        public override void UpdateTheme()
        {
            base.UpdateTheme();
            Theme theme = ThemeRegistry.ActiveTheme;
            _color = _kind switch
            {
                BuildKind.Debug => theme.MessageDebugColor,
                BuildKind.Profile => theme.MessageProfileColor,
                _ => theme.MessageRunColor,
            };
            _band = Color.Blend(_color, Color.FromArgb(255, 255, 255, 96));
        }

        public override void Draw(Graphics graphics, RectangleF bounds, Padding padding, Padding border)
        {
            graphics.FillRectangle(_color, bounds);
            float x = bounds.X + (bounds.Width * (1f + BAND)) * _sweep.NextStep() - bounds.Width * BAND;
            graphics.FillRectangle(_band, new RectangleF(x, bounds.Y, bounds.Width * BAND, bounds.Height));
            DrawBorders(graphics, bounds, border);
        }
    }
}
