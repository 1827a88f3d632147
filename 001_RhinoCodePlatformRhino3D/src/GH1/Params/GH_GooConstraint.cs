/*
 * Constrains a script parameter to one Grasshopper parameter type, remembered by its component
 * Guid and the goo type that parameter carries. TryCreateParameter emits a fresh parameter from
 * the component server by that Guid. TryCreateGoo passes through values already of the goo type
 * and converts others with the goo's CastFrom. Only the Guid is stored; Read recovers the goo type
 * by emitting the parameter again.
 */
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Runtime.Code.Serialization;
using System;
using System.Text;

namespace RhinoCodePlatform.Rhino3D.GH1.Params
{
  sealed class GH_GooConstraint : ParamConstraint
  {
    Type _targetGooType;
    Guid _targetParamTypeId = Guid.Empty;

    [Rhino.Runtime.Code.Serialization.DataConstructor]
    GH_GooConstraint() { }

    public GH_GooConstraint(IGH_Param param)
    {
      _targetParamTypeId = param.ComponentGuid;
      _targetGooType = param.Type;
    }

    public override bool TryCreateParameter(out IGH_Param param)
    {
      return TryCreateParameter(_targetParamTypeId, out param);
    }

    protected override bool TryCreateGoo(object value, out IGH_Goo goo)
    {
      goo = null;

      // An unset target rejects every value, null included.
      if (_targetParamTypeId == Guid.Empty || _targetGooType == null)
        return false;

      if (value == null)
        return true;

      var valueType = value.GetType();
      if (_targetGooType.IsAssignableFrom(valueType))
      {
        goo = (IGH_Goo)value;
        return true;
      }

      // Other values go through a new goo built with its parameterless constructor; a failed cast,
      // or any exception such as a goo type lacking that constructor, gives false.
      try
      {
        var gooInstance = (IGH_Goo)Activator.CreateInstance(_targetGooType);
        if (gooInstance.CastFrom(value))
        {
          goo = gooInstance;
          return true;
        }
      }
      catch { }
      return false;
    }

    /// <summary>
    /// Any exception from the component server, or an emitted object that is not a parameter, gives
    /// false with a null param.
    /// </summary>
    static bool TryCreateParameter(Guid id, out IGH_Param param)
    {
      param = null;
      try
      {
        var gh_param = Instances.ComponentServer.EmitObject(id) as IGH_Param;
        if (gh_param != null)
        {
          param = gh_param;
          return true;
        }
      }
      catch { }
      return false;
    }

    public override string ToString()
    {
      var sb = new StringBuilder("Target Type: ");

      // Falls back to the IGH_Goo interface name when the goo type is null or cannot be
      // instantiated.
      try
      {
        var gooInstance = (IGH_Goo)Activator.CreateInstance(_targetGooType);
        sb.Append(gooInstance.TypeName);
      }
      catch
      {
        sb.Append(typeof(IGH_Goo).Name);
      }

      return sb.ToString();
    }

    public static bool TryReadConstraint(IReader reader, out IParamConstraint script)
    {
      script = null;
      try
      {
        var con = new GH_GooConstraint();
        con.Read(reader);
        script = con;

        return true;
      }
      catch (Exception ex)
      {
        Rhino.Runtime.Code.RhinoCode.Logger.Error($"Error deserializing {typeof(GH_GooConstraint)} | {ex}");
      }
      return false;
    }

    public override void Read(IReader reader)
    {
      _targetParamTypeId = reader.ReadGuid("targetTypeId");
      // If the Guid resolves to no parameter, the error is logged but Read still completes,
      // leaving _targetGooType unset so TryCreateGoo rejects every value.
      if (TryCreateParameter(_targetParamTypeId, out var param))
      {
        _targetGooType = param.Type;
        return;
      }

      Rhino.Runtime.Code.RhinoCode.Logger.Error($"Error creating GH_Param with id {_targetParamTypeId}");
    }

    public override void Write(IWriter writer)
    {
      writer.WriteGuid("targetTypeId", _targetParamTypeId);
    }
  }
}
