/*
 * Links a script input or output to an existing Grasshopper parameter, the target, found by guid
 * in a document. TryCreate builds one from an unlocked parameter and picks its name, description,
 * kind and value constraint. TryFindTarget must resolve the target before the SetFrom, SetTo and
 * Expire calls, because they all use it. SetFrom clears the target, checks the incoming value
 * through the constraint and pushes the converted tree into it. While a value is supplied, the
 * target's sources stay locked. SetTo copies the target's data out. Read and Write persist the
 * target guid, the optional flag and the constraint.
 */
using System.Text;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Serialization;

namespace RhinoCodePlatform.Rhino3D.GH1.Params;

sealed partial class GH_ContextParam : GH_ScriptParam
{
  private IGH_Param _targetParam;
  private System.Guid _targetParamId = System.Guid.Empty;

  private bool _lockState;


  /// <summary>
  /// Locked parameters are refused. A blank name falls back to the parameter's NickName. The
  /// description uses a contextual parameter's Prompt when one is set, otherwise the name.
  /// File-path parameters get the PathString kind.
  /// </summary>
  public static bool TryCreate(IGH_Param param, out GH_ContextParam ctxParam, string name = null)
  {
    ctxParam = null;

    if (param.Locked) {
      return false;
    }

    name = string.IsNullOrWhiteSpace(name) ? param.NickName : name;

    string desc = name;
    var kind = RhinoCodePlatform.GH.ScriptParamKind.Default;
    if (param is IGH_ContextualParameter cp) {
      desc = string.IsNullOrWhiteSpace(cp.Prompt) ? desc : cp.Prompt;

      if (param is ContextualComponents.GetFilePathParameter) {
        kind = RhinoCodePlatform.GH.ScriptParamKind.PathString;
      }
    }

    var constraint = CreateConstraint(param);
    ctxParam = new GH_ContextParam(param, name, desc, kind, constraint);
    return true;
  }

  /// <summary>
  /// Each known contextual parameter type maps to a matching constraint. The integer, number and
  /// geometry constraints receive the parameter itself. Any other parameter, contextual or not, is
  /// constrained by its own type.
  /// </summary>
  static IParamConstraint CreateConstraint(IGH_Param param)
  {
    if (param is IGH_ContextualParameter cp) {
      if (cp is ContextualComponents.GetStringParameter) {
        return new GH_GooConstraint(new Grasshopper.Kernel.Parameters.Param_String());
      }
      if (cp is ContextualComponents.GetFilePathParameter) {
        return new GH_GooConstraint(new Grasshopper.Kernel.Parameters.Param_FilePath());
      }
      if (cp is ContextualComponents.GetIntegerParameter ip) {
        return new GH_IntegerConstraint(ip);
      }
      if (cp is ContextualComponents.GetNumberParameter np) {
        return new GH_NumberConstraint(np);
      }
      if (cp is ContextualComponents.GetGeometryParameter gp) {
        return new GH_GeometricGooConstraint(gp);
      }
      if (cp is ContextualComponents.GetBooleanParameter) {
        return new GH_GooConstraint(new Grasshopper.Kernel.Parameters.Param_Boolean());
      }
      if (cp is ContextualComponents.GetPointParameter) {
        return new GH_GooConstraint(new Grasshopper.Kernel.Parameters.Param_Point());
      }
      if (cp is ContextualComponents.GetLineParameter) {
        return new GH_GooConstraint(new Grasshopper.Kernel.Parameters.Param_Line());
      }
      if (cp is ContextualComponents.GetPlaneParameter) {
        return new GH_GooConstraint(new Grasshopper.Kernel.Parameters.Param_Plane());
      }
      if (cp is ContextualComponents.GetModelObjectParameter) {
        return new GH_GooConstraint(new Grasshopper.Rhinoceros.Model.Params.Param_ModelObject());
      }
      if (cp is ContextualComponents.GetDataParameter) {
        return new GH_GooConstraint(new Grasshopper.Kernel.Parameters.Param_GenericObject());
      }
    }
    return new GH_GooConstraint(param);
  }

  public bool Optional { get; private set; }

  public IParamConstraint Constraint { get; private set; }

  /// <summary>
  /// Used for deserialization; Read fills the state.
  /// </summary>
  [DataConstructor]
  GH_ContextParam() { }

  /// <summary>
  /// On the input side, a parameter built by the constraint is preferred, with the generic factory
  /// as fallback. The description gains " (Optional)" and then, on a new line, the constraint's
  /// text.
  /// </summary>
  public IGH_Param CreateParameter(GH_ParameterSide side)
  {
    IGH_Param ret;
    switch (side) {
      case GH_ParameterSide.Input:
        var cn = Constraint;
        if (cn != null && cn.TryCreateParameter(out var cp)) {
          ret = cp;
          break;
        }
        ret = Languages.Grasshopper1Extensions_Param.CreateParameter(this);
        break;
      case GH_ParameterSide.Output:
      default:
        ret = Languages.Grasshopper1Extensions_Param.CreateParameter(this);
        break;
    }

    ret.Name = PrettyName;
    ret.NickName = Name;
    ret.Description = Description + (Optional ? " (Optional)" : string.Empty);
    if (Constraint!=null) {
      ret.Description += System.Environment.NewLine + Constraint;
    }
    ret.Access = Access;
    ret.Optional = Optional;

    return ret;
  }

  /// <summary>
  /// Fails when the guid is not found or the object is not a parameter. A constraint restored by
  /// Read is kept; otherwise one is derived from the target.
  /// </summary>
  public bool TryFindTarget(GH_Document document)
  {
    if (document.FindObject(_targetParamId, false) is IGH_Param param) {
      _targetParam = param;
      if (Constraint == null) {
        Constraint = CreateConstraint(param);
      }
      return true;
    }
    return false;
  }

  /// <summary>
  /// The target is cleared and expired without recomputing. When the matching input is wired, its
  /// data is converted and added, and the target's sources are locked. When it is unwired, they are
  /// unlocked. On a failed conversion the target stays empty and the component shows an error.
  /// </summary>
  public void SetFrom(GH_Component component, IGH_DataAccess a, int index)
  {
    var param = component.Params.Input[index];

    _targetParam.VolatileData.Clear();
    _targetParam.ExpireSolution(false);
    if (param.SourceCount > 0) {
      var data = param.VolatileData;
      if (Constraint?.TryCreateData(data, out var volatileData)==true) {
        _targetParam.AddVolatileDataTree(volatileData);
        ToggleSourceLocks(true);
      } else {
        component.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, CreateErrorMessage());
      }
    } else {
      ToggleSourceLocks(false);
    }
  }

  public void SetTo(GH_Component a, IGH_DataAccess dataAccess, int index)
  {
    dataAccess.SetDataTree(index, _targetParam.VolatileData);
  }

  public void SetFrom(RunContext context)
  {
    Expire();
    // By default, inputs are read as data trees (IGH_Structure). Setting this option to false
    // reads them as plain objects.
    if (context.Options.Get("grasshopper.inputs.marshaller.asStructs", defaultValue:true)) {
      SetFrom<IGH_Structure>(context);
    } else {
      SetFrom<object>(context);
    }
  }

  public void SetTo(RunContext context)
  {
    context.Outputs.Set(Name, _targetParam.VolatileData);
  }

  public void Expire()
  {
    _targetParam.VolatileData.Clear();
    _targetParam.ExpireSolution(false);
  }

  /// <summary>
  /// A missing input unlocks the sources. An input that fails the constraint throws
  /// ExecuteException.
  /// </summary>
  void SetFrom<TFromType>(RunContext context)
  {
    if (context.Inputs.TryGet<TFromType>(Name, out var val)) {
      if (Constraint?.TryCreateData(val, out var volatileData)==true) {
        _targetParam.AddVolatileDataTree(volatileData);
        ToggleSourceLocks(true);
      } else {
        throw new ExecuteException(CreateErrorMessage());
      }
    } else {
      ToggleSourceLocks(false);
    }
  }

  /// <summary>
  /// Sources are re-locked only when the state flips. Because the field starts false, an early
  /// unlock call does nothing.
  /// </summary>
  private void ToggleSourceLocks(bool state)
  {
    if (_lockState == state) {
      return;
    }

    _lockState = state;

    foreach (var src in _targetParam.Sources) {
      src.Locked = state;
    }
  }

  /// <summary>
  /// For example: "Radius" input value is not valid., followed by the constraint's text on the next
  /// line.
  /// </summary>
  private string CreateErrorMessage()
  {
    var msgbuilder = new StringBuilder();
    msgbuilder.Append("\"");
    msgbuilder.Append(Name);
    msgbuilder.Append("\" ");
    msgbuilder.Append("input value is not valid.");
    if (Constraint is { } cn) {
      msgbuilder.AppendLine();
      msgbuilder.Append(cn.ToString());
    }
    return msgbuilder.ToString();
  }

  /// <summary>
  /// Optional and constraint are read only when present. Missing values leave Optional false and
  /// Constraint null, and TryFindTarget then derives the constraint.
  /// </summary>
  public override void Read(IReader reader)
  {
    base.Read(reader);

    _targetParamId = reader.ReadGuid("targetId");
    if (reader.TryReadBoolean("optional", out var optional)) {
      Optional = optional;
    }
    if (reader.TryRead("constraint", out IParamConstraint constraint)) {
      Constraint = constraint;
    }
  }

  /// <summary>
  /// Matching Read, Optional is written only when true and the constraint only when set.
  /// </summary>
  public override void Write(IWriter writer)
  {
    base.Write(writer);

    writer.WriteGuid("targetId", _targetParamId);
    if (Optional) {
      writer.WriteBoolean("optional", Optional);
    }
    if (Constraint is { } constraint) {
      writer.Write("constraint", constraint);
    }
  }
}
