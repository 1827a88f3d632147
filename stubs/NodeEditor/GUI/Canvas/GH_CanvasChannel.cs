// Stands in for the node editor's Grasshopper.GUI.Canvas.GH_CanvasChannel: the layers the canvas draws objects in, in order.
namespace Grasshopper.GUI.Canvas
{
  public enum GH_CanvasChannel
  {
    First,
    Groups,
    Wires,
    Objects,
    Overlay,
    Last,
  }
}
