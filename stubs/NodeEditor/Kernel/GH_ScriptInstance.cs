// Stands in for the node editor's Grasshopper.Kernel.IGH_ScriptInstance and GH_ScriptInstance: the compiled class of a script component.
using System.Collections.Generic;
using Rhino.Geometry;

namespace Grasshopper.Kernel
{
  public interface IGH_ScriptInstance
  {
    void InvokeRunScript(IGH_Component owner, object rhinoDocument, int iteration, List<object> inputs, IGH_DataAccess DA);
    void BeforeRunScript();
    void AfterRunScript();
    BoundingBox ClippingBox { get; }
    void DrawViewportWires(IGH_PreviewArgs args);
    void DrawViewportMeshes(IGH_PreviewArgs args);
  }

  public abstract class GH_ScriptInstance : IGH_ScriptInstance
  {
    public abstract void InvokeRunScript(IGH_Component owner, object rhinoDocument, int iteration, List<object> inputs, IGH_DataAccess DA);
    public virtual void BeforeRunScript() { }
    public virtual void AfterRunScript() { }
    public virtual BoundingBox ClippingBox => BoundingBox.Empty;
    public virtual void DrawViewportWires(IGH_PreviewArgs args) { }
    public virtual void DrawViewportMeshes(IGH_PreviewArgs args) { }
  }
}
