// Stands in for the host SDK's view table: the host draws nothing, so a redraw does nothing.
namespace Rhino.Display
{
  public class ViewTable
  {
    public bool RedrawEnabled { get; set; } = true;

    /// <summary>The view in front; the host opens no view windows, so there is none.</summary>
    public RhinoView ActiveView { get; }

    public void Redraw()
    {
    }
  }
}
