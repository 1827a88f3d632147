/*
 * Draws a small board centred in the status bar: platform icons and host version text on its left
 * half, and one icon per known language spec on its right half. The layout is computed lazily on
 * the first Draw after ResetLayout, which Fit and UpdateTheme call. Hovering over a narrow band at
 * the centre starts a tween that widens the board, and leaving starts one that narrows it. Each
 * Draw takes the tween's next half width and clips the board to it. When the half width is zero,
 * the tween is dropped and only a small dot is drawn. Clicking the band runs the screen-capture
 * callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Eto.Drawing;
using Eto.Forms;
using RhinoCodeEditor.Controls;
using RhinoCodeEditor.Themes;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Languages;
using Rhino.Runtime.Code.Languages.Syntax;
using Rhino.Runtime.Code.Platform;

namespace RhinoCodeEditor.Editor.Panels
{
    internal sealed class StatusBoard : ControlBoardProgress
    {
        private readonly StatusBoard.I _py3Icons = new StatusBoard.I("editor.stats.py3");
        private readonly StatusBoard.I _py2Icons = new StatusBoard.I("editor.stats.py2");
        private readonly StatusBoard.I _csharpIcons = new StatusBoard.I("editor.stats.csharp");
        private readonly StatusBoard.I _gh1Icons = new StatusBoard.I("editor.stats.gh1");
        private readonly StatusBoard.I _markdownIcons = new StatusBoard.I("editor.stats.markdown");
        private readonly StatusBoard.I _jsonIcons = new StatusBoard.I("editor.stats.json");
        private readonly StatusBoard.I _yamlIcons = new StatusBoard.I("editor.stats.yaml");
        private readonly StatusBoard.I _iniIcons = new StatusBoard.I("editor.stats.ini");
        private readonly StatusBoard.I _textIcons = new StatusBoard.I("editor.stats.text");
        private readonly StatusBoard.I _gitdotfileIcons = new StatusBoard.I("editor.stats.gitdotfile");
        private readonly ControlBoardTray _left;
        private readonly ControlBoardTray _right;
        /// <summary>
        /// Maps each language spec to its icon set. DrawR walks these keys in enumeration order and
        /// places each icon one slot further left.
        /// </summary>
        private readonly IDictionary<LanguageSpec, StatusBoard.I> _specs;
        private readonly Func<Task> _screenCapture;
        /// <summary>
        /// Formed in the constructor as major.minor.patch followed by the architecture, e.g. "8.4.1
        /// (arm64)".
        /// </summary>
        private readonly string _hostInfo = string.Empty;
        /// <summary>
        /// Holds the L.Empty instance until Draw computes a layout. ResetLayout reassigns that same
        /// instance, which forces the next Draw to lay out again.
        /// </summary>
        private StatusBoard.L _boardLayout = StatusBoard.L.Empty;
        private Size _statIconSize = Size.Empty;
        private Size _iconSize = Size.Empty;
        private Color _sbBackground = Colors.Transparent;
        /// <summary>
        /// Null while the board is fully closed and no animation is running; a new opening tween
        /// can only start from that state.
        /// </summary>
        private T? _tween;
        private Color _textColor = Colors.Black;
        private Font _font = SystemFonts.Default();
        private Icon? _platformIcon;
        /// <summary>
        /// Half width of the hover and click band around the horizontal centre.
        /// </summary>
        private const ushort STATBOARD_TRIGGER_RANGE = 16;
        /// <summary>
        /// Size of the dot drawn when the board is closed.
        /// </summary>
        private const ushort STATBOARD_WIDTH_MARKER = 3;
        private const short ICON_SPACING = 2;

        /// <summary>
        /// Stays true only while a tween still has steps, so the host keeps requesting frames
        /// during the animation.
        /// </summary>
        public override bool HasFrames => this._tween?.HasSteps ?? false;

        public StatusBoard(
          Host host,
          ControlBoardTray left,
          ControlBoardTray right,
          Func<Task> screenCapture)
        {
            // Any architecture other than Arm64 is labelled x64.
            string arch = TargetArchitecture.Arm64 == host.Architecture ? "arm64" : "x64";
            this._hostInfo = $"{host.Version.Major}.{host.Version.Minor}.{host.Version.Patch} ({arch})";
            this._screenCapture = screenCapture;
            this._left = left;
            this._right = right;
            this._specs = new Dictionary<LanguageSpec, StatusBoard.I>()
            {
                [LanguageSpec.GitDotFile] = this._gitdotfileIcons,
                [LanguageSpec.PlainText] = this._textIcons,
                [LanguageSpec.Ini] = this._iniIcons,
                [LanguageSpec.Yaml] = this._yamlIcons,
                [LanguageSpec.JSON] = this._jsonIcons,
                [LanguageSpec.Markdown] = this._markdownIcons,
                [new LanguageSpec("*.*.grasshopper", "1")] = this._gh1Icons,
                [LanguageSpec.CSharp] = this._csharpIcons,
                [LanguageSpec.Python2] = this._py2Icons,
                [LanguageSpec.Python3] = this._py3Icons
            };
        }

        /// <summary>
        /// A new size changes the open space between the trays, so the cached layout is discarded.
        /// </summary>
        public override void Fit(Size size)
        {
            base.Fit(size);
            this.ResetLayout();
        }

        public void ResetLayout() => this._boardLayout = StatusBoard.L.Empty;

        public override void Draw(Graphics graphics, RectangleF bounds, Padding padding, Padding border)
        {
            // Advances the tween one frame and returns the current half width of the board; with
            // no tween this is 0, so the board is closed.
            float halfWidth = this._tween?.NextStep() ?? 0f;
            float centerX = bounds.Width / 2f;
            if (StatusBoard.L.Empty == this._boardLayout)
                this._boardLayout = this.Layout(graphics, bounds, padding, border);
            // Retargets a running tween to the current layout, so the animation ends at the right
            // width even if the layout was recomputed mid-animation.
            this._tween?.SetTarget(this._boardLayout.BoardBox.Width / 2f);
            // The board and its dot are drawn only when the gap between the side trays is wider
            // than the full board; otherwise only the borders are painted.
            if (this.GetOpenSpace(padding) > this._boardLayout.BoardBox.Width)
            {
                if (halfWidth > 0f)
                {
                    // Centres a rectangle twice the half width wide on the middle of the bounds.
                    // For bounds 400 wide and a half width of 50, it starts at x 150 and is 100
                    // wide.
                    Rectangle rectangle = new Rectangle(Convert.ToInt16(centerX - halfWidth), border.Top, Convert.ToInt16(halfWidth * 2f), Convert.ToInt16((float)(bounds.Height - border.Vertical)));
                    graphics.FillRectangle(this._sbBackground, rectangle);
                    // Clipping crops the icons and text while the board is only partly open.
                    graphics.SetClip(rectangle);
                    this.DrawL(graphics);
                    this.DrawR(graphics);
                    graphics.ResetClip();
                    // The two vertical border lines sit one pixel left of the rectangle and at its
                    // right edge.
                    int x1 = rectangle.Left - 1;
                    int y = rectangle.Bottom - 1;
                    graphics.DrawLine(this.m_borderColor, (float)x1, (float)rectangle.Top, (float)x1, (float)y);
                    graphics.DrawLine(this.m_borderColor, (float)rectangle.Right, (float)rectangle.Top, (float)rectangle.Right, (float)y);
                }
                else
                {
                    // Clearing the tween stops HasFrames and allows OnMouseMove to create a new
                    // opening tween.
                    this._tween = null;
                    float x = centerX - STATBOARD_WIDTH_MARKER;
                    float y = (this.m_size.Height - STATBOARD_WIDTH_MARKER) / 2f;
                    RectangleF rect = new RectangleF(x, y, STATBOARD_WIDTH_MARKER, STATBOARD_WIDTH_MARKER);
                    graphics.FillEllipse(this.m_borderColor, rect);
                }
            }
            this.DrawBorders(graphics, bounds, border);
        }

        public override void UpdateTheme()
        {
            base.UpdateTheme();
            Theme theme = ThemeRegistry.ActiveTheme;
            this._textColor = theme.TrayTextColor;
            // Passing no size uses the default font size on Windows; other systems use 11.
            this._font = SystemFonts.Default(RhinoCode.TargetOS == TargetOS.Windows ? new float?() : new float?(11f));
            this._sbBackground = theme.TabColor;
            this._iconSize = theme.GetIconSize(IconSize.Compact);
            // Status icons are half the compact icon width at full height; a 16x16 compact icon
            // gives 8x16.
            this._statIconSize = new Size(Convert.ToInt16((float)this._iconSize.Width / 2f), this._iconSize.Height);
            foreach (StatusBoard.I spec in this._specs.Values)
                spec.UpdateTheme(theme, this._statIconSize);
            // If the theme has no platform icon, the previously loaded one is kept.
            if (theme.TryGetIcon("editor.stats.platform", out Icon icon, IconStyle.Default, IconSize.Compact))
                this._platformIcon = icon;
            // Icon and font sizes feed Layout, so the cached layout is discarded.
            this.ResetLayout();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // The opening tween is created only while no tween exists, so repeated moves inside
            // the band do not restart it.
            if (!this.IsMarkerHitBox(e.Location) || this._tween != null)
                return;
            this._tween = new T(0.0f, this._boardLayout.BoardBox.Width / 2f);
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            if (this._tween == null)
                return;
            // Any running tween is replaced by a closing one that starts from the full half width,
            // whatever point the opening had reached.
            this._tween = new T(this._boardLayout.BoardBox.Width / 2f, 0.0f);
        }

        protected override async void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (!this.IsMarkerHitBox(e.Location))
                return;
            try
            {
                // Any exception from the capture is discarded here, because this async void
                // handler has no caller to receive it.
                await this._screenCapture();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns the width left in the middle once the wider side tray is reserved on both sides,
        /// which keeps the board centred. For a width of 800, a left side of 214 and a right side
        /// of 164, the result is 800 - 428 = 372. It can be negative.
        /// </summary>
        private int GetOpenSpace(Padding padding)
        {
            int leftWidth = padding.Left + this._left.Width + this._left.Spacing;
            int rightWidth = this._right.Spacing + this._right.Width + padding.Right;
            return this.m_size.Width - Math.Max(leftWidth, rightWidth) * 2;
        }

        private StatusBoard.L Layout(
          Graphics graphics,
          RectangleF bounds,
          Padding padding,
          Padding border)
        {
            int openSpace = this.GetOpenSpace(padding);
            int statIconWidth = this._statIconSize.Width;
            Size hostInfoSize = (Size)graphics.MeasureString(this._font, this._hostInfo);
            // Reserves a slot for every spec icon, or for every registered language if there are
            // more languages than specs.
            int languageSlots = Math.Max(this._specs.Values.Count, RhinoCode.Languages.Count);
            int platformSlots = Math.Max(1, RhinoCode.Platforms.Count);
            // Width of the language strip: one status-icon width per slot plus 2-pixel gaps
            // on both sides. For 10 slots of 8 pixels that is 80 + 22 = 102.
            int languagesWidth = languageSlots * statIconWidth + (languageSlots + 1) * ICON_SPACING;
            // At least one platform slot is reserved, and the host text width is added after the
            // platform slots.
            int platformsWidth = platformSlots * statIconWidth + (platformSlots + 1) * ICON_SPACING + hostInfoSize.Width;
            // Both halves take the wider of the two sides, plus one compact icon and two more
            // icons with spacing. With stat icons of 8, compact icons of 16, 10 language slots
            // (102) and one platform with text 70 wide (82), this gives 204 + 16 + 36 = 256.
            int boardWidth = Math.Max(platformsWidth, languagesWidth) * 2 + this._iconSize.Width + (this._iconSize.Width + ICON_SPACING) * 2;
            // If the board does not fit, the host text is dropped and the halves are summed rather
            // than doubled. Continuing the example, the platforms become 82 - 68 = 14, plus 16
            // gives 30, and the board becomes 30 + 102 + 16 + 36 = 184.
            if (boardWidth > openSpace)
            {
                platformsWidth -= hostInfoSize.Width - 2;
                int platformsSideWidth = platformsWidth + this._iconSize.Width;
                boardWidth = platformsSideWidth + languagesWidth + this._iconSize.Width + (this._iconSize.Width + ICON_SPACING) * 2;
                // An empty host-info size tells DrawL to skip the text.
                hostInfoSize = Size.Empty;
            }
            // Centres the board horizontally; with bounds 400 wide and a board 256 wide, x is 72.
            int x = Convert.ToInt16(((double)bounds.Width - (double)boardWidth) / 2.0);
            Rectangle boardBox = new Rectangle(x, border.Top, boardWidth, Convert.ToInt16(bounds.Height - (float)border.Vertical));
            // Sets the inset that vertically centres status icons in the box, and uses the same
            // value as the horizontal padding. A box 22 high with icons 16 high gives 3.
            double centeredOffset = (boardBox.Height - this._statIconSize.Height) / 2f;
            short iconInset = Convert.ToInt16(Math.Floor(centeredOffset));
            short xpad = iconInset;
            short ypad = iconInset;
            return new StatusBoard.L(boardBox, hostInfoSize, xpad, ypad);
        }

        /// <summary>
        /// Tests only the X coordinate, so the pointer's height in the bar does not matter. With a
        /// width of 400, the band is 184 &lt; x &lt; 216.
        /// </summary>
        private bool IsMarkerHitBox(PointF point)
        {
            float centerX = (float)this.m_size.Width / 2f;
            // The bounds are exclusive.
            float x1 = centerX - STATBOARD_TRIGGER_RANGE;
            float x2 = centerX + STATBOARD_TRIGGER_RANGE;
            float x3 = point.X;
            return x3 > x1 && x3 < x2;
        }

        private void DrawL(Graphics graphics)
        {
            int x = this._boardLayout.BoardBox.Left + (int)this._boardLayout.XPadding;
            int y = this._boardLayout.BoardBox.Top + (int)this._boardLayout.YPadding;
            // Reserves one slot per registered platform, each showing the same theme platform
            // icon. The step uses the full compact icon width.
            foreach (IPlatform platform in RhinoCode.Platforms)
            {
                if (this._platformIcon != null)
                    graphics.DrawImage(this._platformIcon, (float)x, (float)y);
                x += this._iconSize.Width + ICON_SPACING;
            }
            if (this._boardLayout.HostInfoSize == Size.Empty)
                return;
            // The host text starts 2 pixels after the last platform slot and is vertically centred
            // in the box.
            int textX = 2 + x;
            int textY = (int)Convert.ToInt16((float)(this._boardLayout.BoardBox.Height - this._boardLayout.HostInfoSize.Height) / 2f) + this._boardLayout.BoardBox.Top;
            graphics.DrawText(this._font, this._textColor, (float)textX, (float)textY, this._hostInfo);
        }

        private void DrawR(Graphics graphics)
        {
            // Starts at the right edge inside the padding and moves left by one status icon plus
            // spacing per spec.
            int x = this._boardLayout.BoardBox.Right - (int)this._boardLayout.XPadding - this._statIconSize.Width;
            int y = this._boardLayout.BoardBox.Top + (int)this._boardLayout.YPadding;
            foreach (LanguageSpec key in this._specs.Keys)
            {
                IconSet spec = this._specs[key];
                // Uses the highlighted icon when any registered language passes this spec's
                // filter; otherwise it falls back to the default icon. If neither icon exists, the
                // slot stays blank but is still skipped over.
                if (RhinoCode.Languages.WherePasses(key).Any<ILanguage>() && spec.TryGetIcon(IconStyle.Highlighted, out Icon icon))
                    graphics.DrawImage(icon, (float)x, (float)y);
                else if (spec.TryGetIcon(IconStyle.Default, out icon))
                    graphics.DrawImage(icon, (float)x, (float)y);
                x -= this._statIconSize.Width + ICON_SPACING;
            }
        }

        private sealed class I : IconSet
        {
            public I(string iconId)
              : base(iconId, IconSize.Compact)
            {
            }

            /// <summary>
            /// Reloads each of the five styles at the status icon size. A style the theme lacks
            /// keeps the icon it already had.
            /// </summary>
            public void UpdateTheme(Theme theme, Size statIconSize)
            {
                if (theme.TryGetIcon(this.IconId, statIconSize, out Icon icon, IconStyle.Default, this.Size))
                    this.m_icon = icon;
                if (theme.TryGetIcon(this.IconId, statIconSize, out icon, IconStyle.Hover, this.Size))
                    this.m_iconHover = icon;
                if (theme.TryGetIcon(this.IconId, statIconSize, out icon, IconStyle.Highlighted, this.Size))
                    this.m_iconHigh = icon;
                if (theme.TryGetIcon(this.IconId, statIconSize, out icon, IconStyle.Highlighted | IconStyle.Hover, this.Size))
                    this.m_iconHighHover = icon;
                if (!theme.TryGetIcon(this.IconId, statIconSize, out icon, IconStyle.Disabled, this.Size))
                    return;
                this.m_iconDis = icon;
            }
        }

        /// <summary>
        /// Caches the board rectangle, the measured host text size (empty when the text is dropped)
        /// and the icon insets used by DrawL and DrawR.
        /// </summary>
        private sealed class L
        {
            public Rectangle BoardBox;
            public Size HostInfoSize;
            public short XPadding;
            public short YPadding;

            public L(Rectangle box, Size hiSize, short xpad, short ypad)
            {
                this.BoardBox = box;
                this.HostInfoSize = hiSize;
                this.XPadding = xpad;
                this.YPadding = ypad;
            }

            /// <summary>
            /// Draw compares against this single instance to tell whether a layout has been
            /// computed.
            /// </summary>
            public static StatusBoard.L Empty { get; } = new StatusBoard.L(Rectangle.Empty, Size.Empty, (short)0, (short)0);
        }

        /// <summary>
        /// Interpolates linearly from m_min to m_max over m_duration, clamping delta at the
        /// duration. With duration 100, min 0 and max 50, the slope is 0.5 and delta 40 gives 20.
        /// </summary>
        private sealed class TL : TweenFunction<float>
        {
            private float _slope;

            public TL(ulong duration, float min, float max)
              : base(duration, min, max)
            {
                this._slope = (this.m_max - this.m_min) / (float)this.m_duration;
            }

            public override float Compute(ulong delta)
            {
                delta = (double)delta > (double)this.m_duration ? this.m_duration : delta;
                return this._slope * (float)delta + this.m_min;
            }

            /// <summary>
            /// Moves the end of the tween that stands for the open board: the end point of a rising
            /// tween, or the start point of a falling one. If both ends are equal, neither changes.
            /// The slope is then recomputed so the same duration still covers the new span.
            /// </summary>
            public void SetTarget(float value)
            {
                if (this.m_max > this.m_min)
                    this.m_max = value;
                else if (this.m_max < this.m_min)
                    this.m_min = value;
                this._slope = (this.m_max - this.m_min) / (float)this.m_duration;
            }
        }

        /// <summary>
        /// Plays a TL tween once over ANIM_MSECS, from the given start value to the given end
        /// value.
        /// </summary>
        private sealed class T : Tween1F_Once<float, StatusBoard.TL>
        {
            private const ushort ANIM_MSECS = 100;

            public T(float from, float to)
              : base(new StatusBoard.TL(ANIM_MSECS, from, to))
            {
            }

            public void SetTarget(float target) => this.m_func.SetTarget(target);
        }
    }
}
