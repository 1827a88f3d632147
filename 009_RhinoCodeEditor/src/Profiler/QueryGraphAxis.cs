/*
 * Defines graph axes for profiler query views: a subclass draws the axis into given bounds,
 * returning a rectangle, and draws a filter there. Each mouse handler receives the current filters
 * and returns them, unchanged unless a subclass overrides it. The generic form adds a value-type
 * Minimum and Maximum and the mapping between a value and a float position along the axis.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino.Runtime.Code.Execution.Profiling;

namespace RhinoCodeEditor.Profiler
{
    public abstract class QueryGraphAxis
    {
        public abstract RectangleF DrawAxis(IQueryViewContext<Control> context, Graphics graphics, RectangleF bounds);
        public abstract void DrawFilter(IQueryViewContext<Control> context, Graphics graphics, RectangleF bounds);

        public QueryGraphAxisDirection Direction { get; }

        /// <summary>
        /// Starts as an empty rectangle and can be set only by subclasses.
        /// </summary>
        public RectangleF Bounds { get; protected set; } = new RectangleF();

        public QueryGraphAxis(QueryGraphAxisDirection direction)
        {
            Direction = direction;
        }

        /// <summary>
        /// Each default returns the filters it was given, so an axis that overrides none of these
        /// never changes the view's filters.
        /// </summary>
        public virtual QueryViewFilters HandleMouseEnter(MouseEventArgs e, QueryViewFilters filters) => filters;
        public virtual QueryViewFilters HandleMouseOver(MouseEventArgs e, QueryViewFilters filters) => filters;
        public virtual QueryViewFilters HandleMouseLeave(MouseEventArgs e, QueryViewFilters filters) => filters;
        public virtual QueryViewFilters HandleMouseDown(MouseEventArgs e, QueryViewFilters filters) => filters;
        public virtual QueryViewFilters HandleMouseUp(MouseEventArgs e, QueryViewFilters filters) => filters;
        public virtual QueryViewFilters HandleMouseDoubleClick(MouseEventArgs e, QueryViewFilters filters) => filters;
        public virtual QueryViewFilters HandleMouseWheel(MouseEventArgs e, QueryViewFilters filters) => filters;
    }

    public abstract class QueryGraphAxis<TMeasurePoint> : QueryGraphAxis 
        where TMeasurePoint : struct
    {
        /// <summary>
        /// GetPositionValue and GetValuePosition are the two directions of one mapping between a
        /// position on the axis and a measured value; nothing here checks Minimum against Maximum.
        /// </summary>
        public abstract TMeasurePoint GetPositionValue(float position);
        public abstract float GetValuePosition(TMeasurePoint metric);

        public TMeasurePoint Minimum { get; set; }
        public TMeasurePoint Maximum { get; set; }

        public QueryGraphAxis(QueryGraphAxisDirection direction) : base(direction) { }
    }
}
