/*
 * Runs a Grasshopper document stored in the script archive as the body of a contextual script
 * component. TryReadScript builds an instance by reading the archive, extracting the document into
 * `_doc`, and deriving input and output parameters from it. The host component then calls Prepare,
 * AddedToDocument, CreateAttributes and RegisterInputs/RegisterOutputs, and on each solution
 * BeforeSolve, Solve and AfterSolve. Solve pushes the component's inputs into the internal
 * document, solves it silently, and pulls its outputs back. RemovedFromDocument disposes `_doc`,
 * and TryEnsureDoc extracts a fresh copy from the archive the next time one is needed.
 */
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using GH_IO.Serialization;

using Rhino;
using Rhino.Geometry;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Serialization;

using RhinoCodePlatform.GH;
using RhinoCodePlatform.GH1;
using RhinoCodePlatform.GH.Context;

using RhinoCodePlatform.Rhino3D.Languages.GH1.Attributes;
using RhinoCodePlatform.Rhino3D.Languages.GH1.Params;

using System;
using System.Linq;

namespace RhinoCodePlatform.Rhino3D.Languages.GH1;

public sealed class Grasshopper1ScriptCTX : ScriptTemplateCTX, IGrasshopper1Script, IGH_ContextualComponent
{
  #region Grasshopper1Script

  /// <summary>
  /// Internal document that every member reads. It is null until ReadDocument runs, after
  /// RemovedFromDocument or Dispose, and while TryEnsureDoc cannot extract it with all parameters
  /// matched, so each member checks for null first.
  /// </summary>
  private GH_Document _doc;

  /// <summary>
  /// The steps run in order because ReadLegacyGroupParameters builds its parameters from the `_doc`
  /// that ReadDocument sets. Any exception is logged and turned into a false result, and script
  /// stays null.
  /// </summary>
  public static bool TryReadScript(IReader reader, out IGrasshopper1Script script)
  {
    script = null;
    try
    {
      Grasshopper1ScriptCTX s = new Grasshopper1ScriptCTX();
      s.Read(reader);
      s.ReadDocument();
      s.ReadLegacyGroupParameters();

      script = s;

      return true;
    }
    catch (Exception e)
    {
      RhinoCode.Logger.Error($"Error deserializing {typeof(Grasshopper1ScriptCTX)} | {e}");
    }
    return false;
  }

  private void ReadDocument()
  {
    _doc = Grasshopper1.ExtractDocument(m_archive);
  }

  private void ReadLegacyGroupParameters()
  {
    ScriptParam[] inputs = Grasshopper1.GetInputs(_doc, true, true).ToArray();
    SetInputsArray(inputs);

    ScriptParam[] outputs = Grasshopper1.GetOutputs(_doc, true, true).ToArray();
    SetOutputsArray(outputs);
  }

  #endregion

  #region IGH_ContextualComponent

  /// <summary>
  /// A missing document reports itself as locked, and setting the property then does nothing.
  /// </summary>
  public bool Locked
  {
    get
    {
      if (_doc is null)
        return true;

      return _doc.Context == GH_DocumentContext.Lock;
    }
    set
    {
      if (_doc is null)
        return;

      _doc.Context = value ? GH_DocumentContext.Lock : GH_DocumentContext.Unlock;
    }
  }

  /// <summary>
  /// Hidden means preview is disabled. A missing document reports itself as hidden and ignores the
  /// setter.
  /// </summary>
  public bool Hidden
  {
    get
    {
      if (_doc is null)
        return true;

      return _doc.PreviewMode is GH_PreviewMode.Disabled;
    }
    set
    {
      if (_doc is null)
        return;

      if (value)
      {
        // The current mode is saved only when it is not already Disabled, so hiding twice does not
        // overwrite the saved mode with Disabled.
        if (_doc.PreviewMode is not GH_PreviewMode.Disabled)
          _docPreviewMode = _doc.PreviewMode;
        _doc.PreviewMode = GH_PreviewMode.Disabled;
      }
      else
      {
        // restore previous preview mode!
        // NOTE: since our user could not have changed this (all editor
        // capabilities are suppressed for the internal document), we can
        // just put back what was there in the beginning!
        _doc.PreviewMode = _docPreviewMode;
      }
    }
  }

  #endregion

  /// <summary>
  /// Preview mode that Hidden = false restores. It starts as Shaded, so un-hiding before any hide
  /// gives Shaded.
  /// </summary>
  private GH_PreviewMode _docPreviewMode = GH_PreviewMode.Shaded;

  /// <summary>
  /// Private constructor, so instances come only from TryReadScript.
  /// </summary>
  [DataConstructor]
  private Grasshopper1ScriptCTX() : base() { }

  /// <summary>
  /// The internal document is disabled so it does not solve by itself. Solve enables it only around
  /// its own NewSolution call.
  /// </summary>
  public void Prepare()
  {
    if (_doc is null)
      return;

    _doc.Enabled = false;
    _doc.Nested = true;
    _doc.DeselectAll();
  }

  public void AddedToDocument(GH_Component component, GH_Document document)
  {
    if (_doc is null)
      return;

    // The owner becomes null when the component does not implement IGH_DocumentOwner. The preview
    // mode is copied from the host document.
    _doc.Owner = component as IGH_DocumentOwner;
    _doc.PreviewMode = document.PreviewMode;
  }

  public void RemovedFromDocument(GH_Component c, GH_Document document)
  {
    if (_doc is null)
      return;

    // After this, a later solve makes TryEnsureDoc extract a new document from the archive, so any
    // state held by the old one is lost.
    _doc.Context = GH_DocumentContext.Unloaded;
    _doc.Owner = null;
    _doc.Nested = false;

    _doc.Dispose();
    _doc = null;
  }

  public void CreateAttributes(GH_Component component)
  {
    // These attributes must be the contextual type, because BeforeSolve casts component.Attributes
    // to it.
    component.Attributes = new GH_ScriptComponentAttributes_Contextual(component);
    component.Params.RepairParamAssociations();
  }

  public void RegisterInputs(GH_Component component)
  {
    // adds the input params to the component declaration!
    foreach (GH_ScriptParamCTX p in Inputs.OfType<GH_ScriptParamCTX>())
    {
      IGH_Param param = p.CreateParameter(GH_ParameterSide.Input);
      // Tree access lets whole data trees pass through unchanged.
      param.Access = GH_ParamAccess.tree;

      component.Params.RegisterInputParam(param);
    }
  }

  public void RegisterOutputs(GH_Component component)
  {
    // adds the output params to the component declaration!
    foreach (GH_ScriptParamCTX p in Outputs.OfType<GH_ScriptParamCTX>())
    {
      IGH_Param param = p.CreateParameter(GH_ParameterSide.Output);
      param.Access = GH_ParamAccess.tree;

      component.Params.RegisterOutputParam(param);
    }
  }

  public void BeforeSolve(GH_Component component)
  {
    // capture the internal document into the current context!
    if (TryEnsureDoc(component))
    {
      // This cast requires the attributes that CreateAttributes installed.
      GH_ScriptComponentAttributes_Contextual factory = (GH_ScriptComponentAttributes_Contextual)component.Attributes;
      // Every script object inside the internal document gets capture attributes from the
      // component's attribute factory.
      foreach (IScriptObject o in _doc.Objects.OfType<IScriptObject>())
        ((GH_DocumentObject)o).Attributes = factory.CreateCaptureAttributes((GH_Component)o);
    }
  }

  public void Solve(GH_Component component, IGH_DataAccess dataAccess)
  {
    if (TryEnsureDoc(component))
    {
      // update the inputs, solve, gather outputs and report errors!
      SetInputs(component, dataAccess);

      // The document is re-disabled right after the solution, which keeps the state Prepare set
      // up.
      _doc.Enabled = true;
      _doc.NewSolution(false, GH_SolutionMode.Silent);
      _doc.Enabled = false;

      // Outputs are read only after the solution finishes, and the internal errors are then
      // forwarded.
      SetOutputs(component, dataAccess);
      ReportErrors(component);
    }
  }

  public void AfterSolve(GH_Component component) { }

  /// <summary>
  /// A locked or missing document gives an empty box. Otherwise the result is the union of the
  /// clipping boxes of the non-hidden preview objects.
  /// </summary>
  public BoundingBox GetClipBox(GH_Component component)
  {
    if (Locked)
      return BoundingBox.Empty;

    if (_doc is null)
      return BoundingBox.Empty;

    BoundingBox bbox = BoundingBox.Empty;
    foreach (IGH_PreviewObject po in _doc.Objects.OfType<IGH_PreviewObject>().Where(po => !po.Hidden))
      bbox.Union(po.ClippingBox);
    return bbox;
  }

  /// <summary>
  /// Draws wires only for the non-hidden preview objects of an unlocked, present document.
  /// </summary>
  public void DrawWires(GH_Component component, IGH_PreviewArgs args)
  {
    if (Locked)
      return;

    if (_doc is null)
      return;

    foreach (IGH_PreviewObject po in _doc.Objects.OfType<IGH_PreviewObject>().Where(po => !po.Hidden))
      po.DrawViewportWires(args);
  }

  /// <summary>
  /// Follows the same rules as DrawWires, but draws meshes.
  /// </summary>
  public void DrawMeshes(GH_Component component, IGH_PreviewArgs args)
  {
    if (Locked)
      return;

    if (_doc is null)
      return;

    foreach (IGH_PreviewObject po in _doc.Objects.OfType<IGH_PreviewObject>().Where(po => !po.Hidden))
      po.DrawViewportMeshes(args);
  }

  /// <summary>
  /// After the internal document is disposed, the active Rhino views are redrawn so its previews
  /// disappear.
  /// </summary>
  protected override void Dispose(bool disposing)
  {
    if (disposing)
    {
      _doc?.Dispose();
      _doc = null;

      Instances.ActiveRhinoDoc?.Views.Redraw();
    }

    base.Dispose(disposing);
  }

  #region IGH_ContextualComponent Implementation

  GH_Archive IGH_ContextualComponent.Archive => m_archive;

  #endregion


  /// <summary>
  /// The extracted document is kept only when every parameter finds its target. Otherwise `_doc`
  /// stays null, and the next call tries again.
  /// </summary>
  private bool TryEnsureDoc(GH_Component component)
  {
    if (_doc is null)
    {
      if (Grasshopper1.TryExtractDocument(m_archive, out GH_Document c) &&
          TryEnsureParams(component, c))
      {
        _doc = c;
        return true;
      }
      return false;
    }
    return true;
  }

  /// <summary>
  /// The check does not stop at the first failure, so each missing input or output gets its own
  /// error message. Any failure makes the result false.
  /// </summary>
  private bool TryEnsureParams(GH_Component component, GH_Document doc)
  {
    const bool ERROR = true;
    bool flag = false;

    foreach (GH_ScriptParamCTX p in Inputs.OfType<GH_ScriptParamCTX>())
    {
      if (!p.TryFindTarget(doc))
      {
        flag |= ERROR;
        component.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Can not find associated context parameter for input \"{p.Name}\"");
      }
    }
    foreach (GH_ScriptParamCTX p in Outputs.OfType<GH_ScriptParamCTX>())
    {
      if (!p.TryFindTarget(doc))
      {
        flag |= ERROR;
        component.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Can not find associated context parameter for output \"{p.Name}\"");
      }
    }

    return !flag;
  }

  private void SetInputs(GH_Component component, IGH_DataAccess dataAccess)
  {
    int inputs = component.Params.Input.Count;
    // Input i of the component must match element i of Inputs, in the order RegisterInputs
    // registered them.
    for (int i = 0; i < inputs; ++i) // NOTE: binded to the order!!!
      ((GH_ScriptParamCTX)Inputs.ElementAt(i)).SetFrom(component, dataAccess, i);
  }

  private void SetOutputs(GH_Component component, IGH_DataAccess dataAccess)
  {
    int outputs = component.Params.Output.Count;
    for (int i = 0; i < outputs; ++i) // NOTE: binded to the order!!!
      ((GH_ScriptParamCTX)Outputs.ElementAt(i)).SetTo(component, dataAccess, i);
  }

  /// <summary>
  /// Forwards each error message of every active object inside the internal document, tagged with
  /// that object's name and instance guid.
  /// </summary>
  private void ReportErrors(GH_Component component)
  {
    foreach (IGH_ActiveObject o in _doc.Objects.OfType<IGH_ActiveObject>())
    {
      foreach (string r in o.RuntimeMessages(GH_RuntimeMessageLevel.Error))
      {
        string msg = $"{r}: component \"{o.Name}\" ({o.InstanceGuid})";
        component.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, msg);
      }
    }
  }
}
