// Stands in for the host SDK's display pipeline, viewport and display mode: the host has no screen, so drawing draws nothing.
using System.Drawing;

namespace Rhino.Display
{
  public class DisplayPipeline
  {
    public void DrawMeshShaded(Geometry.Mesh mesh, DisplayMaterial material)
    {
    }

    public void DrawMeshWires(Geometry.Mesh mesh, Color color)
    {
    }
  }

  public class RhinoViewport
  {
    public string Name { get; set; } = string.Empty;
    public DisplayModeDescription DisplayMode { get; } = new DisplayModeDescription();
  }

  public class DisplayModeDescription
  {
    /// <summary>True for shaded modes; the host's one mode is wireframe.</summary>
    public bool ShadedPipelineRequired { get { return false; } }
  }
}
