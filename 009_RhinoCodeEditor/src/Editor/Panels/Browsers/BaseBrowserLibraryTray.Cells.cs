using RhinoCodeEditor.Extensions;
using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor.Editor.Panels.Browsers;

abstract partial class BaseBrowserLibraryTray
{
    /// <summary>
    /// The colours tree rows are drawn with, taken from the active theme when made.
    /// </summary>
    protected class LibraryItemTheme
    {
        public readonly Color ActiveTextBrush = Colors.Black;
        public readonly Color AccentActiveTextBrush = Colors.White;
        public readonly Color SelectionColor = Colors.Transparent;

        public LibraryItemTheme()
        {
            if (ThemeRegistry.ActiveTheme is { } theme)
            {
                ActiveTextBrush = theme.ActiveTextColor;
                AccentActiveTextBrush = theme.AccentActiveTextColor;
            }
        }
    }

    /// <summary>
    /// Draws one tree row: its icon, then its title, both centred vertically. A new item, selection
    /// or theme repaints it.
    /// </summary>
    protected class LibraryItemDrawable<TItem, TTheme> : Drawable
        where TItem : BrowserTreeItem
        where TTheme : LibraryItemTheme
    {
        protected TItem m_item;
        protected TTheme m_theme;
        private bool _selected;

        public TItem Item
        {
            get => m_item;
            set
            {
                if (ReferenceEquals(m_item, value))
                    return;

                m_item = value;
                OnItemSet();
            }
        }

        public TTheme ItemTheme
        {
            get => m_theme;
            set
            {
                m_theme = value;
                Invalidate();
            }
        }

        public bool IsSelected
        {
            get => _selected;
            set
            {
                if (_selected == value)
                    return;

                _selected = value;
                Invalidate();
            }
        }

        protected virtual void OnItemSet() => Invalidate();

        protected override void OnPaint(PaintEventArgs e) => DrawItem(e, Size);

        /// <summary>
        /// Draws the item's values (icon, title) within the size.
        /// </summary>
        protected void DrawItem(PaintEventArgs e, Size maxSize)
        {
            if (m_item?.Values is not { Length: >= 2 } values)
                return;

            DrawItem(e, maxSize, values[0] as Image, values[1] as string);
        }

        /// <summary>
        /// Draws the icon at one spacing from the left and the title one spacing after it, cut to
        /// the width left.
        /// </summary>
        protected void DrawItem(PaintEventArgs e, Size maxSize, Image image, string title)
        {
            var g = e.Graphics;
            var x = Theme.LayoutSpacing;

            if (image is not null)
            {
                g.DrawImage(image, x, Convert.ToInt32((maxSize.Height - image.Height) / 2D));
                x += image.Width + Theme.LayoutSpacing;
            }

            if (string.IsNullOrEmpty(title) || x >= maxSize.Width)
                return;

            var font = SystemFonts.Default();
            var textSize = g.MeasureString(font, title);
            var color = m_theme is null ? Colors.Black : IsSelected ? m_theme.AccentActiveTextBrush : m_theme.ActiveTextBrush;
            g.DrawText(font, color, x, (maxSize.Height - textSize.Height) / 2f, title.FitText(font, maxSize.Width - x));
        }
    }

    /// <summary>
    /// The tree column's cell: a drawable per row, given the row's item and the cell's theme.
    /// </summary>
    protected abstract class LibraryCell : CustomCell
    {
        public LibraryItemTheme ItemTheme
        {
            get => GetItemTheme();
            set => SetItemTheme(value);
        }

        protected abstract LibraryItemTheme GetItemTheme();

        protected abstract void SetItemTheme(LibraryItemTheme theme);
    }

    protected abstract class LibraryItemCell<TDrawable, TItem, TTheme> : LibraryCell
        where TDrawable : LibraryItemDrawable<TItem, TTheme>
        where TItem : BrowserTreeItem
        where TTheme : LibraryItemTheme
    {
        private readonly List<WeakReference<TDrawable>> _drawables = new List<WeakReference<TDrawable>>();
        private TTheme _theme;

        /// <summary>
        /// Setting the theme restyles every drawable made so far.
        /// </summary>
        public new TTheme ItemTheme
        {
            get => _theme;
            set
            {
                _theme = value;
                foreach (var reference in _drawables)
                {
                    if (reference.TryGetTarget(out var drawable))
                        drawable.ItemTheme = value;
                }
            }
        }

        protected abstract TDrawable CreateDrawable();

        protected override LibraryItemTheme GetItemTheme() => _theme;

        /// <summary>
        /// A theme of another kind (the base tray's, set before a derived tray sets its own) leaves the cell's theme as it is.
        /// </summary>
        protected override void SetItemTheme(LibraryItemTheme theme)
        {
            if (theme is TTheme itemTheme)
                ItemTheme = itemTheme;
        }

        protected override Control OnCreateCell(CellEventArgs args)
        {
            var drawable = CreateDrawable();
            drawable.ItemTheme = _theme;
            _drawables.Add(new WeakReference<TDrawable>(drawable));
            return drawable;
        }

        protected override void OnConfigureCell(CellEventArgs args, Control control)
        {
            if (control is TDrawable drawable)
            {
                drawable.Item = args.Item as TItem;
                drawable.IsSelected = args.IsSelected;
            }

            base.OnConfigureCell(args, control);
        }
    }
}
