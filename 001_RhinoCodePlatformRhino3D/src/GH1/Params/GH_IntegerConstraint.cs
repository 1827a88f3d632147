/*
 * Limits an integer script parameter to a start and end value held in the RangeConstraint base
 * fields m_start and m_end, and persists them under the keys "min" and "max". The constructor that
 * takes the contextual integer component reads its bounds by reflection, overwriting whatever the
 * base constructor set.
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
  sealed class GH_IntegerConstraint : RangeConstraint<Param_Integer, GH_Integer, int>
  {
    const BindingFlags FLAGS = BindingFlags.Instance | BindingFlags.NonPublic;

    /// <summary>
    /// Passes the full int range for every base argument; Read then replaces start and end.
    /// </summary>
    [Rhino.Runtime.Code.Serialization.DataConstructor]
    GH_IntegerConstraint() : base (int.MinValue, int.MaxValue, int.MinValue, int.MaxValue) { }

    public GH_IntegerConstraint(int start, int end) : base (start, end, int.MinValue, int.MaxValue) { }

    public GH_IntegerConstraint(ContextualComponents.GetIntegerParameter intParam) : base(int.MinValue, int.MaxValue)
    {
      var t = typeof(ContextualComponents.GetIntegerParameter);
      // The non-public Minimum and Maximum are unboxed as int, so each property must hold an int,
      // or the cast throws.
      m_start = (int)t.GetProperty("Minimum", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(intParam);
      m_end = (int)t.GetProperty("Maximum", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(intParam);
    }

    /// <summary>
    /// Any exception during Read is logged and returns false with a null script.
    /// </summary>
    public static bool TryReadConstraint(IReader reader, out IParamConstraint script)
    {
      script = null;
      try
      {
        var con = new GH_IntegerConstraint();
        con.Read(reader);
        script = con;

        return true;
      }
      catch (Exception ex)
      {
        Rhino.Runtime.Code.RhinoCode.Logger.Error($"Error deserializing {typeof(GH_IntegerConstraint)} | {ex}");
      }
      return false;
    }

    public override void Read(IReader reader)
    {
      m_start = reader.ReadInt32("min");
      m_end = reader.ReadInt32("max");
    }

    /// <summary>
    /// The keys must match those read in Read for the range to round trip.
    /// </summary>
    public override void Write(IWriter writer)
    {
      writer.WriteInt32("min", m_start);
      writer.WriteInt32("max", m_end);
    }
  }
}
