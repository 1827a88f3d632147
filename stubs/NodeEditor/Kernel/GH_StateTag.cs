// Stands in for the node editor's Grasshopper.Kernel.GH_StateTag: the small badges drawn beside a parameter to show its state (no canvas is drawn here).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Grasshopper.Kernel
{
  public abstract class GH_StateTag
  {
    public abstract string Name { get; }
    public abstract string Description { get; }
    public abstract Bitmap Icon { get; }

    /// <summary>The canvas rectangle the tag is drawn in.</summary>
    public Rectangle Stage { get; set; } = new Rectangle(0, 0, 15, 15);

    public abstract void Render(Graphics graphics);

    /// <summary>Draws the tag's blank badge, then its symbol at full opacity.</summary>
    protected void RenderTagBlankIcon(Graphics graphics, Action<Graphics, double> symbol) => symbol?.Invoke(graphics, 1.0);

    protected void RenderTagPolygonIcon(Graphics graphics, PointF[] polygon)
    {
      using var brush = new SolidBrush(Color.Black);
      graphics.FillPolygon(brush, polygon);
    }

    protected void RenderFreeformIcon(Graphics graphics, GraphicsPath path)
    {
      using var brush = new SolidBrush(Color.Black);
      graphics.FillPath(brush, path);
    }
  }

  public class GH_StateTagList : List<GH_StateTag>
  {
  }
}
