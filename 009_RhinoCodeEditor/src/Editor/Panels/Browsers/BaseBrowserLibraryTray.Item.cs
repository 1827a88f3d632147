/*
 * Custom-drawn cell for a browser tree row. It paints an optional icon from the item's first value
 * and vertically centred text from its second, left to right with theme spacing. Setting Item or
 * IsSelected to a new value invalidates the control and raises PropertyChanged, while equal values
 * are ignored. The text colour is a static shared by all instances and changes only when
 * UpdateTheme is called.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

using Eto.Drawing;
using Eto.Forms;

using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor.Editor.Panels.Browsers;

abstract partial class BaseBrowserLibraryTray<TTargetLibrary, TPath, TCode>
{
    protected class LibraryItemDrawable<TItem> : Drawable, INotifyPropertyChanged
        where TItem : BrowserTreeItem
    {
        /// <summary>
        /// Reads the active theme, so call it after the theme changes; every instance picks up the
        /// colour on its next paint.
        /// </summary>
        public static void UpdateTheme() => s_textColor = ThemeRegistry.ActiveTheme.ActiveTextColor;

        protected static Color s_textColor = Colors.Black;

        #region Items

        TItem _item;

        public TItem Item
        {
            get => _item;
            set
            {
                if (_item == value)
                    return;

                _item = value;
                OnPropertyChanged();
            }
        }

        #endregion
        #region Selection

        bool _selected;

        public bool IsSelected
        {
            get => _selected;
            set
            {
                if (_selected == value)
                    return;

                _selected = value;
                OnPropertyChanged();
            }
        }

        #endregion

        #region Controls

        /// <inheritdoc/>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
                
            var graphics = e.Graphics;
            var size = Size;

            var item = Item;

            if (item is null)
                return;

            var leftOffset = Theme.LayoutSpacing;

            if (item.Values[0] is Image image)
            {
                // Centres the icon vertically: a 16-pixel image in a 24-pixel row is drawn at y =
                // 4.
                var topOffset = Convert.ToInt16((size.Height - image.Height) / 2f);
                        
                graphics.DrawImage(image, leftOffset, topOffset);
                // Text starts after the icon plus one more spacing gap.
                leftOffset += image.Width + Theme.LayoutSpacing;
            }
                    
            if (item.Values[1] is string text)
            {
                var font = SystemFonts.Default();
                var measurement = graphics.MeasureString(font, text);
                var yCoord = (size.Height - measurement.Height) / 2f;
                    
                graphics.DrawText(font, s_textColor, leftOffset, yCoord, text);
            }
        }

        #endregion
        #region Property Change

        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged([CallerMemberName] string memberName = null){
            // Invalidate runs first, so the new value is repainted even when no one listens.
            Invalidate();
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(memberName));
        }

        #endregion
    }
}
