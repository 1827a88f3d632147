/*
 * Makes a command button that cycles its Image through a list of icon frames on a timer while
 * playing, and shows the base class's static icons while stopped. UpdateTheme loads default and
 * hover frame sequences from the active theme, and UpdateFrames chooses which of them is current.
 * NextFrame is wired to the timer's Elapsed event; it shows the frame at the shared index and then
 * advances the index. While playing, mouse enter and leave switch between the hover and default
 * sequences and show a frame at once, without waiting for the next tick.
 */
using Eto.Drawing;
using Eto.Forms;

using RhinoCodeEditor.Commands;
using RhinoCodeEditor.Themes;

using Rhino.UI;

using System.Collections.Generic;

namespace RhinoCodeEditor.Controls
{
    internal class CommandAnimatedButton : CommandButton
    {
        /// <summary>
        /// Drives the animation; Interval and IsPlaying read and write this timer directly.
        /// </summary>
        private readonly UITimer _timer = new();
        /// <summary>
        /// Index of the next frame to show. Default and hover lists share it, so switching lists
        /// keeps the position instead of restarting at zero.
        /// </summary>
        private uint _frameIndex = 0;

        /// <summary>
        /// Starts empty, so NextFrame shows nothing until a theme has supplied a sequence.
        /// </summary>
        private List<Icon> _frames = new();

        protected List<Icon>? m_defaultFrames;
        protected List<Icon>? m_hoverFrames;


        public CommandAnimatedButton(BaseCommand command, bool compact)
            : base(command, compact)
        {
            // Eto timer intervals are in seconds, so each frame lasts 0.1 s, about ten frames per
            // second.
            Interval = 0.1;

            _timer.Elapsed += NextFrame;

            UpdateFrames();
        }

        public double Interval
        {
            get => _timer.Interval;
            set => _timer.Interval = value;
        }

        public bool IsPlaying
        {
            get => _timer.Started;
            set
            {
                if (value)
                {
                    _timer.Start();
                }
                else
                {
                    _timer.Stop();
                    // Puts back the current non-animated icon so the button does not stay on a
                    // frame.
                    UpdateActiveIcon();
                }
            }
        }

        public override void UpdateTheme()
        {
            base.UpdateTheme();

            var theme = ThemeRegistry.ActiveTheme;

            // When the theme has no sequence for this IconId, the previous list is kept rather
            // than cleared.
            if (theme.TryGetIconSequence(IconId, out var defaultFrames))
                m_defaultFrames = defaultFrames;

            if (theme.TryGetIconSequence(IconId, out var hoverFrames, IconStyle.Hover))
                m_hoverFrames = hoverFrames;

            UpdateFrames();
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            if (Enabled)
            {
                if (IsPlaying)
                {
                    UpdateFrames(IconStyle.Hover);
                    // Called directly with null sender and args so the hover frame appears
                    // immediately.
                    NextFrame(null, null);
                }
                else
                {
                    Image = Highlighted ? m_iconHighlightedHover : m_iconHover;
                }
            }

            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            if (Enabled)
            {
                if (IsPlaying)
                {
                    UpdateFrames();
                    NextFrame(null, null);
                }
                else
                {
                    Image = Highlighted ? m_iconHighlighted : m_icon;
                }
            }

            base.OnMouseLeave(e);
        }

        private void NextFrame(object? sender, EventArgs? e)
        {
            if (_frameIndex < _frames.Count)
            {
                Image = _frames[(int)_frameIndex];
                _frameIndex++;

                // Wraps around: with 3 frames the index runs 0, 1, 2 and then returns to 0.
                if (_frameIndex >= _frames.Count)
                {
                    _frameIndex = 0;
                }
            }
        }

        private void UpdateFrames(IconStyle iconStyle = IconStyle.Default)
        {
            var frames = iconStyle == IconStyle.Default ? m_defaultFrames : m_hoverFrames;

            // A null sequence leaves _frames as it was.
            if (frames is not null)
            {
                _frames = frames;
            }
        }
    }
}
