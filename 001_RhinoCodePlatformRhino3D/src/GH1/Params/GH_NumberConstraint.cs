/*
 * Limits a number script parameter to a start and end value held in the RangeConstraint base
 * fields m_start and m_end, and persists them as doubles under the keys "min" and "max". The
 * constructor that takes the contextual number component reads its bounds by reflection, after the
 * base constructor has run.
 */
using Grasshopper;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Rhino.Runtime.Code.Serialization;
using System;
using System.Reflection;

namespace RhinoCodePlatform.Rhino3D.GH1.Params
{
  sealed class GH_NumberConstraint : RangeConstraint<Param_Number, GH_Number, double>
  {
    const BindingFlags FLAGS = BindingFlags.Instance | BindingFlags.NonPublic;

    /// <summary>
    /// Passes the full double range for every base argument; Read then replaces start and end.
    /// </summary>
    [Rhino.Runtime.Code.Serialization.DataConstructor]
    GH_NumberConstraint() : base(double.MinValue, double.MaxValue, double.MinValue, double.MaxValue) { }

    public GH_NumberConstraint(double start, double end) : base(start, end, double.MinValue, double.MaxValue) { }

    public GH_NumberConstraint(ContextualComponents.GetNumberParameter numberParam) : base(double.MinValue, double.MaxValue)
    {
      var t = typeof(ContextualComponents.GetNumberParameter);
      // The non-public Minimum and Maximum are unboxed as double, so a property holding another
      // numeric type makes the cast throw.
      m_start = (double)t.GetProperty("Minimum", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(numberParam);
      m_end = (double)t.GetProperty("Maximum", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(numberParam);
    }

    /// <summary>
    /// Any exception during Read is logged and returns false with a null script.
    /// </summary>
    public static bool TryReadConstraint(IReader reader, out IParamConstraint script)
    {
      script = null;
      try
      {
        var con = new GH_NumberConstraint();
        con.Read(reader);
        script = con;

        return true;
      }
      catch (Exception ex)
      {
        Rhino.Runtime.Code.RhinoCode.Logger.Error($"Error deserializing {typeof(GH_NumberConstraint)} | {ex}");
      }
      return false;
    }

    public override void Read(IReader reader)
    {
      m_start = reader.ReadDouble("min");
      m_end = reader.ReadDouble("max");
    }

    /// <summary>
    /// The keys must match those read in Read for the range to round trip.
    /// </summary>
    public override void Write(IWriter writer)
    {
      writer.WriteDouble("min", m_start);
      writer.WriteDouble("max", m_end);
    }
  }
}
