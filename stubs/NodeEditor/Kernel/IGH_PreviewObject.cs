// Stands in for the node editor's Grasshopper.Kernel.IGH_PreviewObject: an object that draws a preview in the host's viewports.
namespace Grasshopper.Kernel
{
  public interface IGH_PreviewObject
  {
    bool Hidden { get; set; }
    bool IsPreviewCapable { get; }
    Rhino.Geometry.BoundingBox ClippingBox { get; }
    void DrawViewportWires(IGH_PreviewArgs args);
    void DrawViewportMeshes(IGH_PreviewArgs args);
  }
}
