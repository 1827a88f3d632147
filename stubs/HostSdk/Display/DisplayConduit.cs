// Stands in for the host SDK's Rhino.Display.DisplayConduit: drawing hooks a plug-in adds to the views (the host draws nothing, so none is called).
namespace Rhino.Display
{
  public abstract class DisplayConduit
  {
    public bool Enabled { get; set; }

    protected virtual void CalculateBoundingBox(CalculateBoundingBoxEventArgs e)
    {
    }

    protected virtual void PreDrawObjects(DrawEventArgs e)
    {
    }

    protected virtual void PostDrawObjects(DrawEventArgs e)
    {
    }
  }

  /// <summary>The box the views must show, which conduits grow.</summary>
  public class CalculateBoundingBoxEventArgs : DrawEventArgs
  {
    internal CalculateBoundingBoxEventArgs()
      : base(System.IntPtr.Zero, 0)
    {
    }

    public Geometry.BoundingBox BoundingBox { get; private set; } = Geometry.BoundingBox.Empty;

    public void IncludeBoundingBox(Geometry.BoundingBox box)
    {
      var union = BoundingBox;
      union.Union(box);
      BoundingBox = union;
    }
  }
}
