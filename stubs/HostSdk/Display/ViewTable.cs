// Stands in for the host SDK's view table: the host draws nothing, so a redraw does nothing.
namespace Rhino.Display
{
  public class ViewTable
  {
    public bool RedrawEnabled { get; set; } = true;

    public void Redraw()
    {
    }
  }
}
