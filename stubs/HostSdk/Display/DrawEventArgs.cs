// Stands in for the host SDK's Rhino.Display.DrawEventArgs: the display pipeline a draw callback gets.
using System;

namespace Rhino.Display
{
  public class DrawEventArgs : EventArgs
  {
    internal IntPtr m_ptr_display_pipeline;

    internal DrawEventArgs(IntPtr pDisplayPipeline, int channel)
    {
      m_ptr_display_pipeline = pDisplayPipeline;
    }

    public RhinoViewport Viewport { get; } = new RhinoViewport();

    /// <summary>The pipeline to draw with; the host draws nothing, so it draws nothing.</summary>
    public DisplayPipeline Display { get; } = new DisplayPipeline();

    public RhinoDoc RhinoDoc { get { return RhinoDoc.ActiveDoc; } }
  }
}
