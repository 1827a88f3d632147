// Stands in for the node editor's Grasshopper.GUI.Canvas.GH_NamedView: a named canvas view (a centre and a zoom) the canvas can be moved to.
using System.Drawing;

namespace Grasshopper.GUI.Canvas
{
  public class GH_NamedView
  {
    public GH_NamedView(string name, PointF focus, float zoom)
    {
      Name = name;
      Focus = focus;
      Zoom = zoom;
    }

    public string Name { get; }
    public PointF Focus { get; }
    public float Zoom { get; }

    /// <summary>Moves the canvas to this view (at once: nothing is animated here).</summary>
    public void SetToViewport(GH_Canvas canvas, int milliseconds)
    {
      if (canvas is null)
        return;
      canvas.Viewport.Zoom = Zoom;
      canvas.Viewport.Focus = Focus;
    }
  }
}
