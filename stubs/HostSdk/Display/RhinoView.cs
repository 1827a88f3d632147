// Stands in for the host SDK's view: a window on the document with its main viewport.
namespace Rhino.Display
{
  public class RhinoView
  {
    public RhinoView(RhinoViewport mainViewport)
    {
      MainViewport = mainViewport;
    }

    public RhinoViewport MainViewport { get; }
  }
}
