/*
 * Draws profiler query results as graphs on an Eto Drawable and turns mouse input into view
 * filters. QueryView subscribes to the control's mouse events and forwards each one to an abstract
 * handler. QueryGraph implements each handler by passing the current Filters through every axis in
 * turn and storing the result back. On paint it resets Bounds to the whole control, then either
 * shows "NO DATA" or calls the subclass's DrawGraph, which can use the axis, canvas and filter
 * helpers. QueryGraphDurationAxis maps time stamps to horizontal positions using widths it stores
 * while drawing, so its mouse mapping depends on an earlier paint.
 */
using System;
using System.Collections.Generic;

using Eto.Drawing;
using Eto.Forms;

using Rhino.Runtime.Code.Display;
using Rhino.Runtime.Code.Execution.Profiling;
using Rhino.Runtime.Code.Execution.Profiling.Measures;

using RhinoCodeEditor.Extensions;
// Rhino.Runtime.Code.Display has a Font too; the graphs draw with Eto's.
using Font = Eto.Drawing.Font;

namespace RhinoCodeEditor.Profiler
{
    /// <summary>
    /// Base graph over a query. Bounds is shared state: each paint resets it, DrawAxes narrows it,
    /// and the canvas, filter and segment helpers then read the narrowed value.
    /// </summary>
    public abstract class QueryGraph<TQuery> : QueryView<TQuery>
        where TQuery : IQuery, new()
    {
        /// <summary>
        /// Left inset for the label text inside the tag shape drawn by DrawTag.
        /// </summary>
        private const float MARGIN = 5.0f;

        //
        //
        // Properties
        //
        //
        public ICollection<QueryGraphAxis> Axes { get; protected set; } = new HashSet<QueryGraphAxis>();

        /// <summary>
        /// Set again on every paint from the theme, or from the system control background when the
        /// theme has none.
        /// </summary>
        public Color CanvasColor { get; private set; } = Colors.Transparent;

        /// <summary>
        /// Drawing area still free after the axes have taken their space; it is only meaningful
        /// during a paint.
        /// </summary>
        public RectangleF Bounds { get; private set; } = RectangleF.Empty;


        //
        //
        // Constructors
        //
        //
        public QueryGraph(string title, TQuery query) : base(title, query, new Drawable())
        {
            ((Drawable)Control).Paint += OnGraphPaint;                        
        }

        //
        //
        // Methods
        //
        //
        public override void Render() 
        {
            // Nothing is drawn here; invalidating the control raises Paint, which runs
            // OnGraphPaint.
            Control.Invalidate();
        }


        //
        //
        // Drawing
        //
        //
        private void OnGraphPaint(object sender, PaintEventArgs e)
        {
            CanvasColor = Theme.CanvasColor.HasValue ? Theme.CanvasColor.Value.ToEtoColor() : SystemColors.ControlBackground;
            // Resets Bounds to the whole control on every paint, because DrawAxes shrinks it
            // while drawing.
            Bounds = new RectangleF(0, 0, Control.Width, Control.Height);

            // The null checks go in order, so a null Query never has its Result read; a result
            // with zero items also counts as empty.
            if (Query is null || Query.Result is null || Query.Result.Count <= 0)
            {
                DrawEmptyQuery(e.Graphics);
                return;                
            }

            DrawGraph(e.Graphics);
        }

        private void DrawEmptyQuery(Graphics graphics)
        {
            using (Font font = SystemFonts.Default(18).WithStyle(FontStyle.Bold))
            {
                PointF start = Bounds.AtCenter(graphics.MeasureString(font, "NO DATA"));

                graphics.DrawText(font, SystemColors.DisabledText, start, "NO DATA");
            }
        }

        protected void DrawAxes(Graphics graphics)
        {            
            // Each axis receives the area left by the axes before it and returns what remains, so
            // the enumeration order of Axes decides which axis takes space first.
            foreach (var axis in Axes) { Bounds = axis.DrawAxis(this, graphics, Bounds); }   
        }

        protected abstract void DrawGraph(Graphics graphics);

        protected void DrawCanvas(Graphics graphics)
        {
            graphics.FillRectangle(CanvasColor, Bounds);
        }

        protected void DrawFilters(Graphics graphics)
        {
            // Runs with whatever Bounds holds at the time, so calling it after DrawAxes keeps
            // filter marks inside the reduced area.
            foreach (var motionFilter in Axes) { motionFilter.DrawFilter(this, graphics, Bounds); }
        }

        /// <summary>
        /// Splits the height evenly but never returns less than minSize; for example, a height of
        /// 200 over 10 segments gives 20, while a minSize of 24 gives 24.
        /// </summary>
        protected float GetSegmentSizeV(float segmentCount, float minSize) 
        {
            float step = Bounds.Height / segmentCount;

            if (step <= minSize) { return minSize; }
            return step; 
        }

        /// <summary>
        /// Same as the vertical version but uses the width, so callers may get segments that
        /// together overflow Bounds when the minimum applies.
        /// </summary>
        protected float GetSegmentSizeH(float segmentCount, float minSize)
        {
            float step = Bounds.Width / segmentCount;

            if (step <= minSize) { return minSize; }
            return step; 
        }

        /// <summary>
        /// Draws a label inside a five-point tag with a pointed right end. The point's depth is
        /// half the text height; for a height of 16 and a width of 100 the tip is at (X+100, Y+8).
        /// </summary>
        protected RectangleF DrawTag(Graphics graphics, Font font, Color foreground, Color background, string label, PointF start, float width)
        {
            SizeF size = graphics.MeasureString(font, label);
            float diamondWidth = size.Height / 2.0f;

            float labelWidth = width - diamondWidth;
            // Keeps the text rectangle from getting a negative width when the given width is
            // narrower than the point.
            if (labelWidth < 0) { labelWidth = 0; }

            RectangleF measured = new RectangleF(start.X + MARGIN, start.Y, labelWidth, size.Height);
            PointF[] tag = new PointF[] { 
                new PointF(start.X, start.Y),
                new PointF(start.X + width - diamondWidth, start.Y), 
                new PointF(start.X + width, start.Y + diamondWidth), 
                new PointF(start.X + width - diamondWidth, start.Y + size.Height), 
                new PointF(start.X, start.Y + size.Height), 
            };

            graphics.FillPolygon(background, tag);
            graphics.DrawPolygon(foreground, tag);

            // Any exception from drawing the text is caught and dropped, so the tag shape still
            // shows without its label.
            try
            {
                using (SolidBrush fontBrush = new SolidBrush(foreground))
                {
                    graphics.DrawText(font, fontBrush, measured, label,
                        FormattedTextWrapMode.Word,
                        FormattedTextAlignment.Left,
                        FormattedTextTrimming.CharacterEllipsis);
                }
            }
            catch { }

            // Reports the full tag area, the given width by the text height, whatever the label's
            // own width.
            return new RectangleF(start.X, start.Y, width, size.Height);
        }


        //
        //
        // Mouse Events
        // 
        //
        protected override void HandleMouseEnter(MouseEventArgs e)
        {
            // Each axis gets the filters returned by the previous one, so later axes see earlier
            // changes; the same pattern is used for every mouse handler below.
            QueryViewFilters currentFilters = Filters;
            foreach (var axis in Axes) { currentFilters = axis.HandleMouseEnter(e, currentFilters); }

            Filters = currentFilters;
        }

        protected override void HandleMouseOver(MouseEventArgs e)
        {
            QueryViewFilters currentFilters = Filters;
            foreach (var axis in Axes) { currentFilters = axis.HandleMouseOver(e, currentFilters); }

            Filters = currentFilters;
        }

        protected override void HandleMouseLeave(MouseEventArgs e)
        {
            QueryViewFilters currentFilters = Filters;
            foreach (var axis in Axes) { currentFilters = axis.HandleMouseLeave(e, currentFilters); }

            Filters = currentFilters;
        }

        protected override void HandleMouseDown(MouseEventArgs e)
        {
            QueryViewFilters currentFilters = Filters;
            foreach (var axis in Axes) { currentFilters = axis.HandleMouseDown(e, currentFilters); }

            Filters = currentFilters;
        }

        protected override void HandleMouseUp(MouseEventArgs e)
        {
            QueryViewFilters currentFilters = Filters;
            foreach (var axis in Axes) { currentFilters = axis.HandleMouseUp(e, currentFilters); }

            Filters = currentFilters;
        }

        protected override void HandleMouseDoubleClick(MouseEventArgs e)
        {
            QueryViewFilters currentFilters = Filters;
            foreach (var axis in Axes) { currentFilters = axis.HandleMouseDoubleClick(e, currentFilters); }

            Filters = currentFilters;
        }

        protected override void HandleMouseWheel(MouseEventArgs e)
        {
            QueryViewFilters currentFilters = Filters;
            foreach (var axis in Axes) { currentFilters = axis.HandleMouseWheel(e, currentFilters); }

            Filters = currentFilters;
        }
    }


    //
    //
    //  Axis Implementations
    //
    //
    public sealed class QueryGraphDurationAxis : QueryGraphAxis<TimeStamp>
    {
        /// <summary>
        /// Left inset of the zero label, also subtracted when reserving space for the maximum label
        /// on the right.
        /// </summary>
        private const int TIME_LABEL_OFFSET = 4;

        /// <summary>
        /// X position of the hover marker, computed in DrawHorizontalAxisFilter and reused by
        /// DrawFilter in the same paint.
        /// </summary>
        private float _durationEnd = 0;
        /// <summary>
        /// Pixel width that spans zero to Maximum. It stays 0 until the first horizontal draw, and
        /// while it is 0 both position mappings return zero.
        /// </summary>
        private float _totalDurationWidth = 0;

        /// <summary>
        /// Dash pattern of 4 units drawn, then 4 skipped, for the hover marker lines.
        /// </summary>
        private readonly DashStyle _markerStyle = new DashStyle(0.0f, new float[] { 4.0f, 4.0f });


        //
        //
        // Constructors
        //
        //
        public QueryGraphDurationAxis(QueryGraphAxisDirection direction) : base(direction) 
        { 
            Minimum = TimeStamp.Zero;
            Maximum = TimeStamp.Zero;
        }

        public QueryGraphDurationAxis(QueryGraphAxisDirection direction, TimeStamp timeSpan) : base(direction) 
        { 
            Minimum = TimeStamp.Zero;
            Maximum = timeSpan;
        }


        //
        //
        // Draw
        // 
        //
        public override RectangleF DrawAxis(IQueryViewContext<Control> context, Graphics graphics, RectangleF bounds)
        {
            // Only the horizontal direction draws; any other direction returns the bounds
            // unchanged and takes no space.
            switch (Direction)
            {
                case QueryGraphAxisDirection.Horizontal: 
                    var newBounds = DrawHorizontalAxis(context, graphics, bounds);
                    // Gets the bounds from before the header row was removed, so its box sits in
                    // the header and its dashed line runs down the full height.
                    DrawHorizontalAxisFilter(context, graphics, bounds);

                    return newBounds;
                default: return bounds;
            }
        }

        public override void DrawFilter(IQueryViewContext<Control> context, Graphics graphics, RectangleF bounds)
        {
            // Draws the dashed marker only, and only when a TimeStamp filter is set.
            TimeStampFilter filter = context.Filters.Get<TimeStampFilter>() ?? TimeStampFilter.None;
            if (filter == TimeStampFilter.None) { return; }

            var markerColor = context.Theme.GetMeasureColor<TimeStampMeasure>()?.ToEtoColor() ?? Colors.Black;
            using (Pen pen = new Pen(markerColor, 1.0f) { DashStyle = _markerStyle })
            { graphics.DrawLine(pen, _durationEnd, bounds.Y, _durationEnd, bounds.Bottom); }
        }

        public override float GetValuePosition(TimeStamp measure)
        {
            if (_totalDurationWidth <= 0) { return 0; }
            // Linear mapping; with a width of 400 and a Maximum of 10 s, a 2.5 s measure lands at
            // 100.
            return _totalDurationWidth * (measure.Value.Ticks / Convert.ToSingle(Maximum.Value.Ticks));
        }

        public override TimeStamp GetPositionValue(float position)
        {
            if (position <= 0 || _totalDurationWidth <= 0) { return TimeStamp.Zero; }
            // Inverse of GetValuePosition: 100 maps back to 2.5 s. Positions past the width give
            // values above Maximum, which the filter drawing clamps.
            return TimeStamp.FromTicks(Convert.ToInt64(Maximum.Value.Ticks * (position / _totalDurationWidth)));
        }

        public override QueryViewFilters HandleMouseOver(MouseEventArgs e, QueryViewFilters filters)
        {
            // The mouse position is in control coordinates, and the axis maps from x = 0, which
            // matches how DrawHorizontalAxis lays out the zero label.
            TimeStamp value = GetPositionValue(Direction == QueryGraphAxisDirection.Horizontal ? e.Location.X : e.Location.Y);

            TimeStampRange range = new TimeStampRange(TimeStamp.Zero, value);
            // The filter range always runs from zero to the hovered time.
            return filters.WithLast(new TimeStampFilter(range));
        }

        public override QueryViewFilters HandleMouseLeave(MouseEventArgs e, QueryViewFilters filters)
        {
            // Removing the filter makes both marker drawings return early on later paints.
            return filters.Without<TimeStampFilter>();
        }


        //
        //
        // Helpers
        //
        //
        private RectangleF DrawHorizontalAxis(IQueryViewContext<Control> context, Graphics graphics, RectangleF bounds)
        {
            QueryViewTheme theme = context.Theme;

            Font axisFont = theme.AxisFont?.ToEtoFont() ?? SystemFonts.Default();
            Color foreground = theme.AxisTextColor?.ToEtoColor() ?? Colors.Black;
            Color border = theme.AxisBorderColor?.ToEtoColor() ?? SystemColors.DisabledText;

            string minText = TimeSpan.Zero.Format();
            string maxText = Maximum.Value.Format();

            SizeF minSize = graphics.MeasureString(axisFont, minText);
            SizeF maxSize = graphics.MeasureString(axisFont, maxText);

            // The axis line is drawn just under the label row, whose height is taken from the zero
            // label.
            float graphTop = minSize.Height;

            // Leaves room at the right for the maximum label plus the offset.
            _totalDurationWidth = bounds.Width - maxSize.Width - TIME_LABEL_OFFSET;

            graphics.DrawLine(border, 0, graphTop, bounds.Width, graphTop);

            graphics.DrawText(axisFont, foreground, TIME_LABEL_OFFSET, 0, minText);
            // Starts the maximum label where Maximum maps, so it fills the reserved space.
            graphics.DrawText(axisFont, foreground, _totalDurationWidth, 0, maxText);


            // Returns the area below the labels and the 1-pixel line; with 14-pixel labels the
            // graph starts 15 pixels lower and is 15 pixels shorter.
            return new RectangleF(bounds.X, bounds.Y + (graphTop + 1), bounds.Width, bounds.Height - (graphTop + 1));
        }

        private void DrawHorizontalAxisFilter(IQueryViewContext<Control> context, Graphics graphics, RectangleF bounds)
        {
            TimeStampFilter filter = context.Filters.Get<TimeStampFilter>() ?? TimeStampFilter.None;
            if (filter == TimeStampFilter.None) { return; }

            QueryViewTheme theme = context.Theme;

            Font axisFont = theme.AxisFont?.ToEtoFont() ?? SystemFonts.Default();
            Color background = theme.AxisBackgroundColor?.ToEtoColor() ?? Colors.Black;
            
            var markerColor = context.Theme.GetMeasureColor<TimeStampMeasure>()?.ToEtoColor() ?? Colors.Black;

            // Clamps the hovered time to Maximum, so the marker never goes past the axis end.
            var durationMax = filter.Range.Max < Maximum ? filter.Range.Max : Maximum;
            _durationEnd = GetValuePosition(durationMax);

            using (Pen markerPen = new Pen(markerColor, 1.0f))
            using (Pen dashPen = new Pen(markerColor, 1.0f) { DashStyle = _markerStyle })
            {
                string durationText = durationMax.Value.Format();

                SizeF durationSize = graphics.MeasureString(axisFont, durationText);
                // The box is 8 pixels wider than the text so the text has room on both sides.
                SizeF durationBox = new SizeF(durationSize.Width + 8, durationSize.Height);

                // Centres the box on the marker, then keeps it inside the axis. A marker at 10
                // with a 60-wide box would start at -20, so it is moved to 0.
                float boxStart = _durationEnd - (durationBox.Width / 2);
                if (boxStart < 0)
                {
                    boxStart = 0.0f;
                }
                else if (boxStart + durationBox.Width >= bounds.Width)
                {
                    boxStart = bounds.Width - durationBox.Width;
                }

                RectangleF boxBounds = new RectangleF(boxStart, 0, durationBox.Width, durationBox.Height);
                graphics.FillRectangle(background, boxBounds);
                graphics.DrawRectangle(markerPen, boxBounds);

                RectangleF textBounds = new RectangleF(0, 0, durationSize.Width, durationSize.Height);
                PointF textStart = boxBounds.AtCenter(textBounds);
                
                graphics.DrawText(axisFont, markerColor, textStart, durationText);

                // Dashed line from below the box to the bottom of the full bounds.
                graphics.DrawLine(dashPen, _durationEnd, durationSize.Height, _durationEnd, bounds.Height);
            }
        }
    }


    //
    //
    //  QueryView
    // 
    //
    public abstract class QueryView<TQuery> : QueryViewContext<Control, TQuery>
        where TQuery : IQuery, new()
    {
        //
        //
        // Constructors
        //
        //
        public QueryView(string title, TQuery query, Control control) : base(title, query, control) 
        {
            // This check runs only after the base constructor has already received the control.
            if (control is null) { throw new ArgumentNullException(nameof(control)); }

            // Every mouse event goes through one of the abstract Handle methods, so subclasses
            // never subscribe themselves.
            Control.MouseEnter += OnViewMouseEnter;
            Control.MouseMove += OnViewMouseMove;
            Control.MouseLeave += OnViewMouseLeave;

            Control.MouseDown += OnViewMouseDown;
            Control.MouseUp += OnViewMouseUp;

            Control.MouseDoubleClick += OnViewMouseDoubleClick;
            Control.MouseWheel += OnViewMouseWheel;
        }



        //
        //
        // Mouse Events
        // 
        //
        private void OnViewMouseEnter(object sender, MouseEventArgs e)
        {
            HandleMouseEnter(e);
        }

        private void OnViewMouseMove(object sender, MouseEventArgs e)
        {
            HandleMouseOver(e);
        }

        private void OnViewMouseLeave(object sender, MouseEventArgs e)
        {
            HandleMouseLeave(e);
        }

        private void OnViewMouseDown(object sender, MouseEventArgs e)
        {
            HandleMouseDown(e);
        }

        private void OnViewMouseUp(object sender, MouseEventArgs e)
        {
            HandleMouseUp(e);
        }

        private void OnViewMouseDoubleClick(object sender, MouseEventArgs e)
        {
            HandleMouseDoubleClick(e);
        }

        private void OnViewMouseWheel(object sender, MouseEventArgs e)
        {
            HandleMouseWheel(e);
        }

        protected override void Dispose(bool disposing)
        {
            // Removes the same handlers the constructor added; only the managed-dispose path
            // touches the control.
            if (disposing && Control is not null)
            {
                Control.MouseEnter -= OnViewMouseEnter;
                Control.MouseMove -= OnViewMouseMove;
                Control.MouseLeave -= OnViewMouseLeave;

                Control.MouseDown -= OnViewMouseDown;
                Control.MouseUp -= OnViewMouseUp;

                Control.MouseDoubleClick -= OnViewMouseDoubleClick;
                Control.MouseWheel -= OnViewMouseWheel;
            }
        }

        /// <summary>
        /// Subclasses must handle all seven events, even ones they ignore; QueryGraph hands them on
        /// to its axes.
        /// </summary>
        protected abstract void HandleMouseEnter(MouseEventArgs e);
        protected abstract void HandleMouseOver(MouseEventArgs e);
        protected abstract void HandleMouseLeave(MouseEventArgs e);
        protected abstract void HandleMouseDown(MouseEventArgs e);
        protected abstract void HandleMouseUp(MouseEventArgs e);
        protected abstract void HandleMouseDoubleClick(MouseEventArgs e);
        protected abstract void HandleMouseWheel(MouseEventArgs e);
    }
}
