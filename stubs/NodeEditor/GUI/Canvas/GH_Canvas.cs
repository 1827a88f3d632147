// Stands in for the node editor's Grasshopper.GUI.Canvas: the canvas, its mouse events and how objects answer them.
namespace Grasshopper.GUI.Canvas
{
  public class GH_Canvas
  {
    public Grasshopper.Kernel.GH_Document Document { get; set; }

    public GH_Viewport Viewport { get; } = new GH_Viewport();

    /// <summary>The canvas area in canvas units.</summary>
    public System.Drawing.RectangleF Bounds { get; set; }

    /// <summary>Redraws the canvas (nothing is drawn here).</summary>
    public void Refresh() { }
  }

  public class GH_Viewport
  {
    public float Zoom { get; set; } = 1f;

    /// <summary>The canvas point at the centre of the view.</summary>
    public System.Drawing.PointF Focus { get; set; }
  }

  public class GH_CanvasMouseEvent
  {
  }

  public enum GH_ObjectResponse
  {
    Ignore,
    Handled,
    Capture,
    Release,
  }
}
