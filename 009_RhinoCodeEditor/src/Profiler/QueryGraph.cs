using System.Collections.Generic;

using Rhino.Runtime.Code.Execution.Profiling;

using Ed = Eto.Drawing;
using Ef = Eto.Forms;

namespace RhinoCodeEditor.Profiler
{
  /// <summary>
  /// Defines a visual graph control for a <see cref="IQuery"/>.
  /// </summary>
  public abstract class QueryGraph<TQuery> : QueryView<TQuery>
    where TQuery : IQuery, new()
  {
    #region Properties

    /// <summary>
    /// Gets or protected the calculated axes system for
    /// the graph content.
    /// </summary>
    public ICollection<QueryGraphAxis> Axes { get; protected set; }

    /// <summary>
    /// Gets the calculated color applicable for the canvas control
    /// in the graph.
    /// </summary>
    public Ed.Color CanvasColor { get; }

    /// <summary>
    /// Gets the bounds applicable to the DrawingRegion.
    /// </summary>
    public Ed.RectangleF Bounds { get; }

    #endregion

    #region Methods

    /// <inheritdoc/>
    public override void Render()
    {
      // The drawing order sets the z-order: canvas first, then axes, then filters, with the graph
      // on top.
      Ed.Graphics graphics = DrawingRegion.Context;

      DrawCanvas(graphics);
      DrawAxes(graphics);
      DrawFilters(graphics);
      DrawGraph(graphics);
    }

    /// <summary>
    /// Helper to draw axes for the graph context.
    /// </summary>
    protected void DrawAxes(Ed.Graphics graphics)
    {
    }

    /// <summary>
    /// Helper for drawing background of graph canvas.
    /// </summary>
    protected void DrawCanvas(Ed.Graphics graphics)
    {
      var drawRect = Bounds;
      // Each edge is clamped to zero or more. A negative size or offset from an uninitialized
      // Bounds cannot produce an inverted fill.
      drawRect.Width = Get.BoundedValue(drawRect.Width, min: 0);
      drawRect.Height = Get.BoundedValue(drawRect.Height, min: 0);
      drawRect.X = Get.BoundedValue(drawRect.X, min: 0);
      drawRect.Y = Get.BoundedValue(drawRect.Y, min: 0);

      // Example: Bounds of 100 by 50 at (0,0) fills a 102 by 52 rectangle, 2 units past each far
      // edge.
      var bgBrush = new Ed.SolidBrush(CanvasColor);
      graphics.FillRectangle(
        bgBrush,
        drawRect.Left,
        drawRect.Top,
        drawRect.Width + 2,
        drawRect.Height + 2);
    }

    /// <summary>
    /// Helper for drawing a widget that can display
    /// active filters applicable to the graph.
    /// </summary>
    protected void DrawFilters(Ed.Graphics graphics)
    {
    }
    #endregion

    #region Helpers

    /// <summary>
    /// Gets the segment height in units.
    /// </summary>
    protected float GetSegmentSizeV(float segmentCount, float minSize)
    {
      // Example: a height of 200 with 4 segments gives 50, and a minSize of 60 raises it to 60.
      return Get.BoundedValue(Bounds.Height / segmentCount, min: minSize);
    }

    /// <summary>
    /// Gets the segment width in units.
    /// </summary>
    protected float GetSegmentSizeH(float segmentCount, float minSize)
    {
      // Same rule as the vertical version. A segmentCount of zero divides to infinity before the
      // clamp.
      return Get.BoundedValue(Bounds.Width / segmentCount, min: minSize);
    }

    /// <summary>
    /// Helper for drawing a filter tag that dynamically grows with content.
    /// </summary>
    /// <remarks>Returns a value indicating the tag geometry.</remarks>
    protected Ed.RectangleF DrawTag(Ed.Graphics graphics,
                                    Ed.Font font,
                                    Ed.Color foreground,
                                    Ed.Color background,
                                    string label,
                                    Ed.PointF start,
                                    float width)
    {
      return new Ed.RectangleF();
    }

    #endregion

    #region Event Handlers

    protected override void HandleMouseEnter(Ef.MouseEventArgs e)
    {
    }

    protected override void HandleMouseOver(Ef.MouseEventArgs e)
    {
    }

    protected override void HandleMouseLeave(Ef.MouseEventArgs e)
    {
    }

    protected override void HandleMouseDown(Ef.MouseEventArgs e)
    {
    }

    protected override void HandleMouseUp(Ef.MouseEventArgs e)
    {
    }

    protected override void HandleMouseDoubleClick(Ef.MouseEventArgs e)
    {
    }

    protected override void HandleMouseWheel(Ef.MouseEventArgs e)
    {
    }

    #endregion
  }
}
