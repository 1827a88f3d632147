// Stands in for the node editor's Grasshopper.GUI.Canvas: the canvas, its mouse events and how objects answer them.
namespace Grasshopper.GUI.Canvas
{
  public class GH_Canvas
  {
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
