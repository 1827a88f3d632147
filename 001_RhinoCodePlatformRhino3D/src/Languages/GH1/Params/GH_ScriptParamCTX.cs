/*
 * Binds a script input or output to a parameter already placed in a Grasshopper document, tracked
 * by its instance id. TryCreate inspects that parameter to choose a name, display name, kind and
 * value constraint, and CreateParameter builds the matching parameter for the script component. On
 * each run, SetFrom clears the target, passes incoming data through the constraint into its
 * volatile data and locks its sources, while SetTo copies that data out. _targetParam must be set,
 * by the constructor or by TryFindTarget after deserialization, before SetFrom, SetTo or Expire
 * run.
 */
using System.Text;

using RhinoCodePlatform.GH;
using RhinoCodePlatform.GH1;
using RhinoCodePlatform.GH1.IO;
using RhinoCodePlatform.Rhino3D.Languages.GH1.Constraints;

using Rhino.Geometry;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Serialization;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Rhinoceros.Model.Params;

namespace RhinoCodePlatform.Rhino3D.Languages.GH1.Params;

public sealed class GH_ScriptParamCTX : ScriptParamCTX<IParamConstraint>
{
  private IGH_Param? _targetParam;
  /// <summary>
  /// Last lock state applied to the sources; it starts false, so an initial unlock is skipped.
  /// </summary>
  private bool _lockState;

  public static bool TryCreate
  (
    IGH_Param param,
    out GH_ScriptParamCTX? ctxParam,
    string? name = default
  )
  {
    ctxParam = null;

    // Locked parameters cannot be wrapped; ctxParam stays null.
    if (param.Locked)
      return false;

    // A blank name falls back to the nickname, which also serves as the display name unless a
    // contextual prompt is set.
    name = string.IsNullOrWhiteSpace(name) ? param.NickName : name;

    string tagName = name;
    var paramKind = ScriptParamKind.Default;

    if (param is IGH_ContextualParameter ctxParam1)
    {
      tagName = string.IsNullOrWhiteSpace(ctxParam1.Prompt) ? tagName : ctxParam1.Prompt;

      // Only the contextual file-path getter yields the FilePath kind; every other parameter stays
      // Default.
      if (param.ComponentGuid == GH_ArchiveIO.GH1GetParamStringPath)
        paramKind = ScriptParamKind.FilePath;
    }

    var constraint = CreateConstraint(param);
    ctxParam = new GH_ScriptParamCTX(param, name, tagName, paramKind, constraint);

    return true;
  }

#pragma warning disable CS8618
  [DataConstructor]
  private GH_ScriptParamCTX() { }
#pragma warning restore CS8618

  public GH_ScriptParamCTX
  (
    IGH_Param param,
    string name,
    string prettyName,
    ScriptParamKind kind,
    IParamConstraint constraint
  )
    : base(name, param.InstanceGuid, param.Type, constraint, prettyName, param.Description ?? string.Empty, param.Access, kind, param.SourceCount > 0)
  {
    _targetParam = param;
  }

  public IGH_Param CreateParameter(GH_ParameterSide side)
  {
    IGH_Param? param;

    switch (side)
    {
      case GH_ParameterSide.Input:
      case GH_ParameterSide.Output:
      default:
        param = this.CreateParameter(-1);
        break;
    }

    param.Name = PrettyName;
    param.NickName = Name;
    param.Description = GetTaggedDescription();

    // Constraint text goes on its own line after the tagged description.
    if (Constraint is not null)
      param.Description += Environment.NewLine + Constraint.ToString();

    // Subtracting Item maps Item to 0, which is GH_ParamAccess.item; List and Tree land on list
    // and tree only if they follow Item in that order.
    param.Access = (GH_ParamAccess)(Access - ScriptParamAccess.Item);
    // An unset IsOptional counts as not optional.
    param.Optional = IsOptional.GetValueOrDefault();

    return param;
  }

  public bool TryFindTarget(GH_Document document)
  {
    // Looks the target up by the id stored at construction, restoring the link that the data
    // constructor leaves null; a constraint read with the data is kept.
    if (document.FindObject(m_targetParamId, false) is IGH_Param param)
    {
      _targetParam = param;

      if (Constraint is null)
        Constraint = CreateConstraint(param);

      return true;
    }

    return false;
  }

  public void SetFrom(GH_Component component, IGH_DataAccess? _, int index)
  {
    var inParam = component.Params.Input[index];

    // The target is emptied and expired without recomputing, so a rejected input leaves it with no
    // data rather than stale data.
    _targetParam.VolatileData.Clear();
    _targetParam.ExpireSolution(recompute: false);

    if (inParam.SourceCount > 0)
    {
      var data = inParam.VolatileData;

      if (Constraint?.TryCreateData(data, out IGH_Structure tree) ?? false)
      {
        _targetParam.AddVolatileDataTree(tree);
        ToggleSourceLocks(true);
      }
      else
      {
        // Rejected data gives the component an error message instead of an exception, unlike the
        // RunContext path.
        component.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, CreateErrorMessage());
      }
    }
    else
    {
      ToggleSourceLocks(false);
    }
  }

  public void SetTo(GH_Component component, IGH_DataAccess? dataAccess, int index)
  {
    dataAccess.SetDataTree(index, _targetParam.VolatileData);
  }

  public void SetFrom(RunContext context)
  {
    Expire();

    // Defaults to true: inputs are read as IGH_Structure unless the option turns this off, then as
    // plain objects.
    if (context.Options.Get<bool>("grasshopper.inputs.marshaller.asStructs", true))
      SetFrom<IGH_Structure>(context);
    else
      SetFrom<object>(context);
  }

  public void SetTo(RunContext context)
  {
    context.Outputs.Set(Name, _targetParam.VolatileData, true, true);
  }

  public void Expire()
  {
    _targetParam.VolatileData.Clear();
    _targetParam.ExpireSolution(recompute: false);
  }

  /// <summary>
  /// Contextual getters are matched by component guid; integer, number and geometry getters pass
  /// themselves so the constraint can use their own settings, the other listed getters get a
  /// constraint from a fresh standard parameter, and anything else is constrained by the parameter
  /// itself.
  /// </summary>
  private static IParamConstraint CreateConstraint(IGH_Param param)
  {
    switch (param)
    {
      case IGH_ContextualParameter c when param.ComponentGuid == GH_ArchiveIO.GH1GetParamString:
        return new GH_GooConstraint(new Param_String());
      case IGH_ContextualParameter c when param.ComponentGuid == GH_ArchiveIO.GH1GetParamStringPath:
        return new GH_GooConstraint(new Param_FilePath());
      case IGH_ContextualParameter c when param.ComponentGuid == GH_ArchiveIO.GH1GetParamInteger:
        return new GH_IntegerConstraint((ContextualComponents.GetIntegerParameter)c);
      case IGH_ContextualParameter c when param.ComponentGuid == GH_ArchiveIO.GH1GetParamNumber:
        return new GH_NumberConstraint((ContextualComponents.GetNumberParameter)c);
      case IGH_ContextualParameter c when param.ComponentGuid == GH_ArchiveIO.GH1GetParamGeometry:
        return new GH_GeometricGooConstraint((ContextualComponents.GetGeometryParameter)c);
      case IGH_ContextualParameter c when param.ComponentGuid == GH_ArchiveIO.GH1GetParamBoolean:
        return new GH_GooConstraint(new Param_Boolean());
      case IGH_ContextualParameter c when param.ComponentGuid == GH_ArchiveIO.GH1GetParamPoint:
        return new GH_GooConstraint(new Param_Point());
      case IGH_ContextualParameter c when param.ComponentGuid == GH_ArchiveIO.GH1GetParamLine:
        return new GH_GooConstraint(new Param_Line());
      case IGH_ContextualParameter c when param.ComponentGuid == GH_ArchiveIO.GH1GetParamPlane:
        return new GH_GooConstraint(new Param_Plane());
      case IGH_ContextualParameter c when param.ComponentGuid == GH_ArchiveIO.GH1GetParamModelObject:
        return new GH_GooConstraint(new Param_ModelObject());
      case IGH_ContextualParameter c when param.ComponentGuid == GH_ArchiveIO.GH1GetParamGenericObject:
        return new GH_GooConstraint(new Param_GenericObject());
      default:
        return new GH_GooConstraint(param);
    }
  }

  /// <summary>
  /// Does not clear the target itself; the public overload calls Expire first.
  /// </summary>
  private void SetFrom<TFromType>(RunContext context)
  {
    if (context.Inputs.TryGet(Name, out TFromType inData))
    {
      if (Constraint?.TryCreateData(inData!, out IGH_Structure tree) ?? false)
      {
        _targetParam.AddVolatileDataTree(tree);
        ToggleSourceLocks(true);
      }
      else
      {
        // Rejected data aborts the run with an ExecuteException carrying the message.
        throw new ExecuteException(CreateErrorMessage());
      }
    }
    else
    {
      ToggleSourceLocks(false);
    }
  }

  private void ToggleSourceLocks(bool state)
  {
    // Repeated calls with the same state skip the loop over sources.
    if (_lockState == state)
      return;

    _lockState = state;
    foreach (var iParam in _targetParam.Sources)
      iParam.Locked = state;
  }

  /// <summary>
  /// For a parameter named x the message is "x" input value is not valid., then a new line with the
  /// constraint's text when a constraint exists.
  /// </summary>
  private string CreateErrorMessage()
  {
    var sb = new StringBuilder();
    sb.Append('"');
    sb.Append(Name);
    sb.Append("\" ");
    sb.Append("input value is not valid.");

    if (Constraint is IParamConstraint gc)
    {
      sb.AppendLine();
      sb.Append(gc.ToString());
    }

    return sb.ToString();
  }
}
