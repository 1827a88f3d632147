/*
 * Persists any of the four constraint classes as a "type" tag plus a nested "constraint" section.
 * On reading, it dispatches by that tag to the matching TryReadConstraint. The tag strings in
 * TryWrite and TryRead must stay in step for data to round trip.
 */
using Grasshopper;
using Rhino.Runtime.Code.Serialization;

namespace RhinoCodePlatform.Rhino3D.GH1.Params
{
  sealed class ParamConstraintSerializer : DataSerializer<IParamConstraint>
  {
    /// <summary>
    /// Returns false, writing nothing, for any other IParamConstraint.
    /// </summary>
    public override bool TryWrite(IWriter writer, IParamConstraint data)
    {
      switch (data)
      {
        case GH_IntegerConstraint gp_param:
        writer.WriteString("type", "integer");
        writer.Write("constraint", gp_param);
        return true;
        case GH_NumberConstraint gp_param:
        writer.WriteString("type", "number");
        writer.Write("constraint", gp_param);
        return true;
        case GH_GeometricGooConstraint gp_param:
        writer.WriteString("type", "geometry");
        writer.Write("constraint", gp_param);
        return true;
        case GH_GooConstraint gp_param:
        writer.WriteString("type", "param");
        writer.Write("constraint", gp_param);
        return true;
      }

      return false;
    }

    public override bool TryRead(IReader reader, out IParamConstraint data)
    {
      data = null;
      // A missing or unknown tag returns false with null data; the nested reader is fetched before
      // the tag is matched against the known names.
      if (reader.TryReadString("type", out string ptype))
      {
        var dreader = reader.GetReader("constraint");

        switch (ptype)
        {
          case "integer": return GH_IntegerConstraint.TryReadConstraint(dreader, out data);
          case "number": return GH_NumberConstraint.TryReadConstraint(dreader, out data);
          case "geometry": return GH_GeometricGooConstraint.TryReadConstraint(dreader, out data);
          case "param": return GH_GooConstraint.TryReadConstraint(dreader, out data);
        }
      }
      return false;
    }
  }
}
