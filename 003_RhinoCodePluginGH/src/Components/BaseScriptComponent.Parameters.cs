/*
 * Manages the component's parameter lists on top of Grasshopper's parameter server. Four flags add
 * or remove dedicated parameters: script source and library inputs, and script and standard-stream
 * outputs. Each toggle unregisters the old parameter before registering a new one at a fixed
 * position and then calls OnParametersChanged. Script variable parameters can be copied to the
 * clipboard as XML chunks and pasted back, or rebuilt from specs supplied by a script session.
 * Preview calls are forwarded to the running script instance, and undo records are written to the
 * owning document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Components;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Undo;

using Rhino;
using Rhino.Geometry;
using Rhino.Runtime.Code.Execution;
using Rhino.UI;

using GH_IO.Serialization;

using RhinoCodePlatform.GH;
using RhinoCodePlatform.GH.Context;
using RhinoCodePlatform.Rhino3D;
using RhinoCodePlatform.Rhino3D.Languages.GH1;

using RhinoCodePluginGH.Parameters;
using RhinoCodePluginGH.Types;

namespace RhinoCodePluginGH.Components
{
  /// <summary>
  /// Base class implementing a Grasshopper script component
  /// </summary>
  public abstract partial class BaseScriptComponent<TScriptParam, TLibraryParam> : GH_Component, IScriptObject, IScriptComponent, IScriptAttribute, IScriptCommand, IGH_VariableParameterComponent
      where TScriptParam : BaseScriptParam, new()
      where TLibraryParam : BaseScriptLibraryParam, new()
  {
    #region  members for component input parameters
    /// <summary>
    /// The setter removes every BaseScriptParam input and shifts PrincipalParameterIndex by one,
    /// because the script parameter always sits at position 0 and pushes the other inputs down. For
    /// example, a principal index of 2 becomes 3 when enabled and goes back to 2 when disabled. An
    /// index of -1 that is disabled becomes -2 and is clamped back to -1.
    /// </summary>
    public bool UsingScriptInputParam
    {
      get => m_useScriptInputParam;

      set
      {
        // The field is assigned first so that the getter already reports the new state to code
        // called below, such as InitInputLibraryParam choosing its position.
        m_useScriptInputParam = value;
        // remove all params
        foreach (var param in Params.Input.OfType<BaseScriptParam>().ToArray())
          Params.UnregisterInputParameter(param);

        // update index
        PrincipalParameterIndex += (m_useScriptInputParam) ? 1 : -1;
        // in case index got to -1 again
        if (PrincipalParameterIndex < 0) PrincipalParameterIndex = -1;

        // add if using
        if (m_useScriptInputParam)
          InitInputScriptParam();

        // update principal param index
        ResetPrincipalInputParam();

        // if params ready, update
        Params.OnParametersChanged();
        // Of the two input toggles, only this one ends the context's edit; the library setter does
        // not call EndEdit.
        Context.EndEdit();
      }
    }

    public bool UsingLibraryInputParam
    {
      get => m_useLibraryInputParam;

      set
      {
        m_useLibraryInputParam = value;
        // remove all params
        foreach (var param in Params.Input.OfType<BaseScriptLibraryParam>().ToArray())
          Params.UnregisterInputParameter(param);

        // Same index shift as the script toggle. For example, a principal index of 1 becomes 0
        // when the library input is turned off.
        PrincipalParameterIndex += (m_useLibraryInputParam) ? 1 : -1;
        // in case index got to -1 again
        if (PrincipalParameterIndex < 0) PrincipalParameterIndex = -1;

        if (m_useLibraryInputParam)
          InitInputLibraryParam();

        // update principal param index
        ResetPrincipalInputParam();

        // if params ready, update
        Params.OnParametersChanged();
      }
    }

    /// <summary>
    /// Retrieve input parameter index which contains source of the script 
    /// </summary>
    /// <returns></returns>
    int GetInputScriptParamIndex()
    {
      // List.FindIndex returns -1 when no script source input is registered.
      return Params.Input.FindIndex(delegate (IGH_Param p) { return p is BaseScriptParam; });
    }

    /// <summary>
    /// Retrieve input parameter index which contains library of the script 
    /// </summary>
    /// <returns></returns>
    int GetInputLibraryParamIndex()
    {
      return Params.Input.FindIndex(delegate (IGH_Param p) { return p is BaseScriptLibraryParam; });
    }

    /// <summary>
    /// Registered at position 0, which the index logic in both toggles and InitInputLibraryParam
    /// depend on.
    /// </summary>
    void InitInputScriptParam()
    {
      //create and register source param
      var scriptSourceParam = new TScriptParam()
      {
        Description = ScriptInputParamDesc,
        Name = "script", // for legacy
        NickName = "script", // for legacy
        Access = GH_ParamAccess.item,
      };

      //add the provided source if exists
      if (Context.Script is var src && src is not null)
      {
        // The new input is seeded with the context's current script, so the code carries over into
        // persistent data when switching to an input-driven source.
        scriptSourceParam.SetPersistentData(new ScriptType(new Grasshopper1Script(src)));
      }

      Params.RegisterInputParam(scriptSourceParam, 0);
    }

    void InitInputLibraryParam()
    {
      // Optional list parameter, so the component can still solve when no library is connected.
      var scriptLibraryParam = new TLibraryParam()
      {
        Description = LibraryInputParamDesc,
        Name = LibraryInputParamName,
        NickName = LibraryInputParamName,
        Optional = true,
        Access = GH_ParamAccess.list,
      };

      // Goes directly after the script source input when that exists (index 1), otherwise to the
      // front (index 0).
      Params.RegisterInputParam(scriptLibraryParam, (UsingScriptInputParam) ? 1 : 0);
    }
    #endregion

    #region members for component output parameters
    /// <summary>
    /// Customize GH Component UsingScriptOutputParam Property
    /// </summary>
    public bool UsingScriptOutputParam
    {
      get => m_useScriptOutputParam;

      set
      {
        m_useScriptOutputParam = value;
        // remove all params
        foreach (var param in Params.Output.OfType<TScriptParam>().ToArray())
          Params.UnregisterOutputParameter(param);

        if (m_useScriptOutputParam)
        {
          var outScriptParam = new TScriptParam()
          {
            Name = "script",
            NickName = "script",
            Description = SCRIPT_OUTPUT_PARAM_DESCRIPTION,
          };

          // Always at index 0; GetStandardOutputParamIndex relies on this to place the stream
          // output at 1.
          Params.RegisterOutputParam(outScriptParam, 0);
        }

        // if parameters are ready, update now
        Params.OnParametersChanged();
      }
    }

    /// <summary>
    /// Customize GH Component UsingStandardOutputParam Property
    /// </summary>
    public bool UsingStandardOutputParam
    {
      get => m_useStandardOutputParam;

      set
      {
        m_useStandardOutputParam = value;
        // remove all params

        foreach (var param in Params.Output.OfType<Param_String>().ToArray())
          Params.UnregisterOutputParameter(param);

        // add if using
        if (m_useStandardOutputParam)
        {
          var outStreamParam = new Param_String()
          {
            Name = SCRIPT_OUTPUT_STREAM_PARAM_NAME,
            NickName = SCRIPT_OUTPUT_STREAM_PARAM_NAME,
            Description = SCRIPT_OUTPUT_STREAM_PARAM_DESCRIPTION,
          };
          // Goes at index 1 when the script output occupies 0, otherwise at index 0.
          Params.RegisterOutputParam(outStreamParam, GetStandardOutputParamIndex());
        }

        // if parameters are ready, update now
        Params.OnParametersChanged();
      }
    }

    /// <summary>
    /// Customize GH Component GraftStandardOutputLines Property
    /// </summary>
    public bool GraftStandardOutputLines
    {
      get => m_graftStandardOutputLines;
      // Only stores the flag; unlike the other toggles it does not touch parameters or call
      // OnParametersChanged.
      set => m_graftStandardOutputLines = value;
    }

    /// <summary>
    /// Retrieve output parameter index which is dedicated for script execution standard output 
    /// </summary>
    protected int GetStandardOutputParamIndex()
    {
      // For example, with the script output on the stream output is at 1; with it off, at 0.
      return UsingScriptOutputParam ? 1 : 0;
    }
    #endregion

    #region copying and pasting of script variable parameters
    /// <summary>
    /// Copy currently defined input and output parameters
    /// </summary>
    public void CopyParameters()
    {
      // Inputs are written under chunk index 0 and outputs under index 1; the paste methods read
      // back by these indices.
      var copyDef = new GH_LooseChunk(COPY_CHUNK);
      WriteParameters(copyDef, 0, Params.Input.OfType<ScriptVariableParam>());
      WriteParameters(copyDef, 1, Params.Output.OfType<ScriptVariableParam>());
      // The serialized XML goes to the system clipboard as plain text.
      Clipboard.SetText(copyDef.Serialize_Xml());
    }
    /// <summary>
    /// Copy currently defined input parameters
    /// </summary>
    public void CopyInputs()
    {
      var copyDef = new GH_LooseChunk(COPY_CHUNK);
      WriteParameters(copyDef, 0, Params.Input.OfType<ScriptVariableParam>());
      Clipboard.SetText(copyDef.Serialize_Xml());
    }
    /// <summary>
    /// Copy currently defined output parameters
    /// </summary>
    public void CopyOutputs()
    {
      var copyDef = new GH_LooseChunk(COPY_CHUNK);
      // An outputs-only copy stores its outputs at index 0, which is why PasteOutputs reads the
      // last chunk instead of a fixed index.
      WriteParameters(copyDef, 0, Params.Output.OfType<ScriptVariableParam>());
      Clipboard.SetText(copyDef.Serialize_Xml());
    }

    /// <summary>
    /// Paste previously copied input and output parameters over currently defined parameters
    /// </summary>
    public void PasteParameters()
    {
      // The undo record is taken before any parameter changes so it holds the prior state;
      // RecordScriptUndoEvent records nothing when the context has no script.
      RecordScriptUndoEvent("Paste Inputs & Outputs");
      var copyDef = new GH_LooseChunk(COPY_CHUNK);
      copyDef.Deserialize_Xml(Clipboard.GetText());
      var langSpec = Context.GetLanguageSpec();

      // ToArray snapshots the list because unregistering modifies Params.Input during the loop.
      foreach (ScriptVariableParam item in Params.Input.OfType<ScriptVariableParam>().ToArray())
        Params.UnregisterInputParameter(item);

      foreach (var item in ReadParameters(copyDef, 0))
      {
        // Converters are rebound to this component's language spec, since the clipboard may come
        // from a component that uses another language.
        item.UpdateConverters(langSpec);
        Params.RegisterInputParam(item);
      }

      foreach (var item in Params.Output.OfType<ScriptVariableParam>().ToArray())
        Params.UnregisterOutputParameter(item);

      foreach (var item in ReadParameters(copyDef, 1))
      {
        item.UpdateConverters(langSpec);
        Params.RegisterOutputParam(item);
      }

      // After maintenance and OnParametersChanged, ExpireSolution(true) triggers a new solve with
      // the pasted parameters.
      VariableParameterMaintenance();

      Params.OnParametersChanged();
      ExpireSolution(true);
    }

    /// <summary>
    /// Paste previously copied input parameters over currently defined inputs
    /// </summary>
    public void PasteInputs()
    {
      // Follows the same steps as PasteParameters but restricted to inputs, reading chunk index 0.
      RecordScriptUndoEvent("Paste Inputs");
      var copyDef = new GH_LooseChunk(COPY_CHUNK);
      copyDef.Deserialize_Xml(Clipboard.GetText());
      var langSpec = Context.GetLanguageSpec();

      foreach (ScriptVariableParam item in Params.Input.OfType<ScriptVariableParam>().ToArray())
        Params.UnregisterInputParameter(item);

      foreach (var item in ReadParameters(copyDef, 0))
      {
        item.UpdateConverters(langSpec);
        Params.RegisterInputParam(item);
      }

      VariableParameterMaintenance();

      Params.OnParametersChanged();
      ExpireSolution(true);
    }

    /// <summary>
    /// Paste previously copied output parameters over currently defined outputs
    /// </summary>
    public void PasteOutputs()
    {
      RecordScriptUndoEvent("Paste Outputs");
      var copyDef = new GH_LooseChunk(COPY_CHUNK);
      copyDef.Deserialize_Xml(Clipboard.GetText());
      var langSpec = Context.GetLanguageSpec();

      foreach (var item in Params.Output.OfType<ScriptVariableParam>().ToArray())
        Params.UnregisterOutputParameter(item);

      // ChunkCount - 1 picks the outputs in either clipboard layout. A full copy has two chunks,
      // so index 1 is used; an outputs-only copy has one, so index 0 is used.
      foreach (var item in ReadParameters(copyDef, copyDef.ChunkCount - 1))
      {
        item.UpdateConverters(langSpec);
        Params.RegisterOutputParam(item);
      }

      VariableParameterMaintenance();

      Params.OnParametersChanged();
      ExpireSolution(true);
    }
    #endregion

    #region methods for DevEnv integration
    /// <summary>
    /// Update input parameters according to list of specs provided by script code session
    /// </summary>
    protected void UpdateInputParameters(Rhino.Runtime.Code.Languages.LanguageSpec langSpec, IEnumerable<RhinoCodePlatform.GH.ScriptParamSpec> inputSpecs)
    {
      // Parameters whose variable name appears in the specs are taken out of the list with Remove
      // rather than unregistered, so the same objects are registered again below. The rest are
      // unregistered. For example, existing a, b with specs b, c leaves b reused, c new and a
      // gone.
      IDictionary<string, ScriptVariableParam> keepParams = new Dictionary<string, ScriptVariableParam>();

      var paramNames = inputSpecs.Select(ps => ps.Name);
      foreach (var param in Params.Input.OfType<ScriptVariableParam>().ToArray())
      {
        if (paramNames.Any(n => param.VariableName == n))
        {
          keepParams[param.VariableName] = param;
          Params.Input.Remove(param);
        }
        else
        {
          Params.UnregisterInputParameter(param);
        }
      }

      // Re-registering in spec order makes the final input order follow the specs, not the
      // previous layout.
      foreach (var spec in inputSpecs)
      {
        ScriptVariableParam param;
        if (keepParams.TryGetValue(spec.Name, out ScriptVariableParam p))
        {
          param = p;
        }
        else
        {
          // Newly created inputs are optional, so the component can solve before they are
          // connected; new outputs below are not given this setting.
          param = new ScriptVariableParam(spec.Name) { Optional = true }; 
        }
        UpdateParamFromSpec(param, langSpec, spec);
        Params.RegisterInputParam(param);
      }

      VariableParameterMaintenance();
      Params.OnParametersChanged();
    }

    /// <summary>
    /// Update componet's output parameters according to list of specs provided by script code session
    /// </summary>
    protected void UpdateOutputParameters(Rhino.Runtime.Code.Languages.LanguageSpec langSpec, IEnumerable<ScriptParamSpec> outputSpecs)
    {
      // Mirrors UpdateInputParameters for outputs, reusing parameters whose names match a spec.
      IDictionary<string, ScriptVariableParam> keepParams = new Dictionary<string, ScriptVariableParam>();
      //update changed output params
      var paramNames = outputSpecs.Select(ps => ps.Name);
      foreach (var param in Params.Output.OfType<ScriptVariableParam>().ToArray())
      {
        if (paramNames.Any(n => param.VariableName == n))
        {
          keepParams[param.VariableName] = param;
          Params.Output.Remove(param);
        }
        else
        {
          Params.UnregisterOutputParameter(param);
        }
      }

      foreach (var spec in outputSpecs)
      {
        ScriptVariableParam param;
        if (keepParams.TryGetValue(spec.Name, out ScriptVariableParam p))
        {
          param = p;
        }
        else
        {
          param = new ScriptVariableParam(spec.Name);
        }
        UpdateParamFromSpec(param, langSpec, spec);
        Params.RegisterOutputParam(param);
      }

      VariableParameterMaintenance();
      Params.OnParametersChanged();
    }

    /// <summary>
    /// Update converters of all parameters based on the given language specification
    /// </summary>
    /// <param name="langSpec"></param>
    protected void UpdateParamConverters(Rhino.Runtime.Code.Languages.LanguageSpec langSpec)
    {
      // Only script variable parameters are updated; dedicated script, library and stream
      // parameters are left alone.
      foreach (var p in Params.Input.OfType<ScriptVariableParam>())
      {
        p.UpdateConverters(langSpec);
      }
      foreach (var p in Params.Output.OfType<ScriptVariableParam>())
      {
        p.UpdateConverters(langSpec);
      }
    }

    /// <summary>
    /// Get list of script param specs representing currently defined input params
    /// </summary>
    /// <returns></returns>
    protected ScriptParamSet GetInputParams()
    {
      // Inputs are collected with the Incoming direction and outputs with Outgoing, in current
      // list order.
      ScriptParamSet specs = new ScriptParamSet(ConvertDirection.Incoming);
      foreach (var param in Params.Input.OfType<ScriptVariableParam>())
      {
        specs.Add(param.CreateScriptParam());
      }
      return specs;
    }
    /// <summary>
    /// Get list of script param specs representing currently defined output params
    /// </summary>
    /// <returns></returns>
    protected ScriptParamSet GetOutputParams()
    {
      ScriptParamSet specs = new ScriptParamSet(ConvertDirection.Outgoing);
      foreach (var param in Params.Output.OfType<ScriptVariableParam>())
      {
        specs.Add(param.CreateScriptParam());
      }
      return specs;
    }

    void UpdateParamFromSpec(ScriptVariableParam param, Rhino.Runtime.Code.Languages.LanguageSpec langSpec, RhinoCodePlatform.GH.ScriptParamSpec paramSpec)
    {
      // Each part of the spec is applied only when present, so a reused parameter keeps its
      // existing converter, name, description or access for anything the spec leaves out.
      var converter = paramSpec.ValueType;
      if (converter is not null)
      {
        param.UpdateConverters(langSpec, converter);
      }
      if (paramSpec.HasPrettyName)
      {
        param.PrettyName = paramSpec.PrettyName;
      }
      if (paramSpec.HasDescription)
      {
        param.Description = paramSpec.Description;
      }
      if (paramSpec.HasAccess)
      {
        // Subtracting ScriptParamAccess.Item shifts the enum so that Item maps to 0, which is
        // GH_ParamAccess.item. Later members map by their distance from Item.
        param.Access = (GH_ParamAccess)(paramSpec.Access.Value - ScriptParamAccess.Item);
      }
    }
    #endregion

    #region Component method overrides

    /// <summary>
    /// Returns an empty box while solving or after an error. Otherwise it returns the base preview
    /// box, enlarged by the script instance's own box when that box is valid.
    /// </summary>
    public override BoundingBox ClippingBox
    {
      get
      {
        if (_state.IsSolving)
        {
          return BoundingBox.Empty;
        }
        if (_state.ErrorFlags.HasFlag(ErrorFlags.Errored))
        {
          return BoundingBox.Empty;
        }

        var baseClippingBox = base.ClippingBox;
        var scriptBox = BoundingBox.Empty;

        if (_state.HasInstance)
        {
          // The result and outputs of TryExecCode are discarded; if the call does not assign
          // scriptBox, it stays Empty and fails IsValid, so only the base box is returned.
          _ = Context.TryExecCode(() =>
          {
            scriptBox = _state.InstanceObj.ClippingBox;
          }, _state.InstanceCode, new RunContext(false, false), out _, out _);
        }

        if (scriptBox.IsValid)
        {
          baseClippingBox.Union(scriptBox);
        }

        return baseClippingBox;
      }
    }

    /// <summary>
    /// The base wires are drawn first; the script instance draws on top only when not solving, not
    /// errored and an instance exists.
    /// </summary>
    public override void DrawViewportWires(IGH_PreviewArgs args)
    {
      base.DrawViewportWires(args);

      if (_state.IsSolving)
      {
        return;
      }
      if (_state.ErrorFlags.HasFlag(ErrorFlags.Errored))
      {
        return;
      }
      if (_state.HasInstance)
      {
        _ = Context.TryExecCode(() =>
        {
          _state.InstanceObj.DrawViewportWires(args);
        }, _state.InstanceCode, new RunContext(false, false), out _, out _);
      }
    }

    /// <summary>
    /// Uses the same guards as DrawViewportWires, applied to mesh drawing.
    /// </summary>
    public override void DrawViewportMeshes(IGH_PreviewArgs args)
    {
      base.DrawViewportMeshes(args);

      if (_state.IsSolving)
      {
        return;
      }
      if (_state.ErrorFlags.HasFlag(ErrorFlags.Errored))
      {
        return;
      }
      if (_state.HasInstance)
      {
        _ = Context.TryExecCode(() =>
        {
          _state.InstanceObj.DrawViewportMeshes(args);
        }, _state.InstanceCode, new RunContext(false, false), out _, out _);
      }
    }
    #endregion

    #region undo mechanism
    /// <summary>
    /// OnPingDocument can return null when the component is not in a document; the null-conditional
    /// then skips recording.
    /// </summary>
    void RecordTooltipUndoEvent(string name)
    {
      var ghDoc = OnPingDocument();
      ghDoc?.UndoUtil.RecordEvent(new GH_UndoRecord(name, new TooltipUndoAction(this)));
    }

    void RecordParameterUndoEvent(string name, ParamUndoAction.Param param)
    {
      var ghDoc = OnPingDocument();
      ghDoc?.UndoUtil.RecordEvent(new GH_UndoRecord(name, new ParamUndoAction(this, param)));
    }

    void RecordScriptUndoEvent(string name)
    {
      // Recorded only when the context holds a script; the generic object action snapshots the
      // whole component.
      if (Context.HasScript)
      {
        GH_Document ghDoc = OnPingDocument();
        ghDoc?.UndoUtil.RecordEvent(new GH_UndoRecord(name, new Grasshopper.Kernel.Undo.Actions.GH_GenericObjectAction(this)));
      }
    }
    #endregion

    #region unchanged b/w components
    protected override System.Drawing.Bitmap Icon
    {
      get { return m_icon; }
    }
    #endregion

    /// <summary>
    /// Get-only auto property, so it can be assigned only during construction.
    /// </summary>
    public override Guid ComponentGuid { get; }

    #region title
    public override string NickName
    {
      get => base.NickName;

      set
      {
        base.NickName = value;
        // The title is set from the base getter after assignment, so the context receives the
        // value as stored by Grasshopper.
        Context.SetTitle(base.NickName);
      }
    }
    #endregion
  }
}
