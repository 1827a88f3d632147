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

    /// <summary>The alpha (0-255) details fade to when zoomed out; fully shown here.</summary>
    public static int ZoomFadeLow => 255;

    public GH_CanvasMode DrawingMode { get; set; } = GH_CanvasMode.Undefined;

    public GH_Painter Painter { get; } = new GH_Painter();

    /// <summary>Screen to canvas-control coordinates; the canvas sits at the screen's origin here.</summary>
    public System.Drawing.Rectangle RectangleToClient(System.Drawing.Rectangle rectangle) => rectangle;

    /// <summary>Canvas-control to screen coordinates; the canvas sits at the screen's origin here.</summary>
    public System.Drawing.Rectangle RectangleToScreen(System.Drawing.Rectangle rectangle) => rectangle;
  }

  public enum GH_CanvasMode
  {
    Undefined,
    Interactive,
    Export,
  }

  /// <summary>Draws wires and shapes on the canvas (nothing is drawn here).</summary>
  public class GH_Painter
  {
  }

  public class GH_Viewport
  {
    public float Zoom { get; set; } = 1f;

    /// <summary>Whether a canvas rectangle, grown by the padding, shows in the view; the whole canvas shows here.</summary>
    public bool IsVisible(ref System.Drawing.RectangleF rectangle, float padding) => true;

    /// <summary>Control to canvas coordinates: undoes the zoom around the focus.</summary>
    public System.Drawing.RectangleF UnprojectRectangle(System.Drawing.Rectangle rectangle) =>
      new System.Drawing.RectangleF(Focus.X + rectangle.X / Zoom, Focus.Y + rectangle.Y / Zoom, rectangle.Width / Zoom, rectangle.Height / Zoom);

    /// <summary>Canvas to control coordinates: applies the zoom around the focus.</summary>
    public System.Drawing.RectangleF ProjectRectangle(System.Drawing.RectangleF rectangle) =>
      new System.Drawing.RectangleF((rectangle.X - Focus.X) * Zoom, (rectangle.Y - Focus.Y) * Zoom, rectangle.Width * Zoom, rectangle.Height * Zoom);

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

namespace Grasshopper.GUI.Canvas
{
  public enum GH_Palette
  {
    Normal,
    Hidden,
    Locked,
    Warning,
    Error,
  }

  /// <summary>The colours a capsule is drawn with.</summary>
  public class GH_PaletteStyle
  {
  }

  /// <summary>The rounded box an object is drawn as (nothing is drawn here).</summary>
  public class GH_Capsule : System.IDisposable
  {
    GH_Capsule() { }

    public GH_CapsuleRenderEngine RenderEngine { get; } = new GH_CapsuleRenderEngine();

    public static GH_Capsule CreateCapsule(System.Drawing.Rectangle box, GH_Palette palette, int radius, int highlight) => new GH_Capsule();

    public void AddInputGrip(float y) { }

    public void AddOutputGrip(float y) { }

    public void Dispose() { }
  }

  public class GH_CapsuleRenderEngine
  {
    public static GH_PaletteStyle GetImpliedStyle(GH_Palette palette, bool selected, bool locked, bool hidden) => new GH_PaletteStyle();

    public void RenderGrips_Alternative(System.Drawing.Graphics graphics) { }

    public void RenderBackground_Alternative(System.Drawing.Graphics graphics, System.Drawing.Color color, bool drawSelection) { }

    public void RenderOutlines(System.Drawing.Graphics graphics, float zoom, GH_PaletteStyle style) { }
  }
}
