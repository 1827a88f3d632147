// Stands in for the node editor's type hints (Grasshopper.Kernel.Parameters.Hints): the type name a script declares and the cast to it.
using System;
using System.Drawing;
using System.Globalization;
using System.Numerics;
using Grasshopper.Kernel.Parameters;

namespace Grasshopper.Kernel.Parameters.Hints
{
  /// <summary>No hint: the data is passed on as it is.</summary>
  public class GH_NullHint : IGH_TypeHint
  {
    public Guid HintID => HintCast.IdOf(GetType());
    public string TypeName => "object";
    public bool Cast(object data, out object target)
    {
      target = data;
      return true;
    }
  }

  /// <summary>A separator between groups of hints in the hint menu.</summary>
  public class GH_HintSeparator : IGH_TypeHint
  {
    public Guid HintID => HintCast.IdOf(GetType());
    public string TypeName => string.Empty;
    public bool Cast(object data, out object target)
    {
      target = null;
      return false;
    }
  }

  public class GH_BooleanHint_CS : IGH_TypeHint { public Guid HintID => HintCast.IdOf(GetType()); public string TypeName => "bool"; public bool Cast(object data, out object target) => HintCast.Cast(data, "bool", out target); }
  public class GH_IntegerHint_CS : IGH_TypeHint { public Guid HintID => HintCast.IdOf(GetType()); public string TypeName => "int"; public bool Cast(object data, out object target) => HintCast.Cast(data, "int", out target); }
  public class GH_DoubleHint_CS : IGH_TypeHint { public Guid HintID => HintCast.IdOf(GetType()); public string TypeName => "double"; public bool Cast(object data, out object target) => HintCast.Cast(data, "double", out target); }
  public class GH_StringHint_CS : IGH_TypeHint { public Guid HintID => HintCast.IdOf(GetType()); public string TypeName => "string"; public bool Cast(object data, out object target) => HintCast.Cast(data, "string", out target); }
  public class GH_BooleanHint_VB : IGH_TypeHint { public Guid HintID => HintCast.IdOf(GetType()); public string TypeName => "Boolean"; public bool Cast(object data, out object target) => HintCast.Cast(data, "bool", out target); }
  public class GH_IntegerHint_VB : IGH_TypeHint { public Guid HintID => HintCast.IdOf(GetType()); public string TypeName => "Integer"; public bool Cast(object data, out object target) => HintCast.Cast(data, "int", out target); }
  public class GH_DoubleHint_VB : IGH_TypeHint { public Guid HintID => HintCast.IdOf(GetType()); public string TypeName => "Double"; public bool Cast(object data, out object target) => HintCast.Cast(data, "double", out target); }
  public class GH_StringHint_VB : IGH_TypeHint { public Guid HintID => HintCast.IdOf(GetType()); public string TypeName => "String"; public bool Cast(object data, out object target) => HintCast.Cast(data, "string", out target); }
  public class GH_ComplexHint : IGH_TypeHint { public Guid HintID => HintCast.IdOf(GetType()); public string TypeName => "System.Numerics.Complex"; public bool Cast(object data, out object target) => HintCast.Cast(data, "complex", out target); }
  public class GH_DateTimeHint : IGH_TypeHint { public Guid HintID => HintCast.IdOf(GetType()); public string TypeName => "System.DateTime"; public bool Cast(object data, out object target) => HintCast.Cast(data, "datetime", out target); }
  public class GH_ColorHint : IGH_TypeHint { public Guid HintID => HintCast.IdOf(GetType()); public string TypeName => "System.Drawing.Color"; public bool Cast(object data, out object target) => HintCast.Cast(data, "color", out target); }
  public class GH_GuidHint : IGH_TypeHint { public Guid HintID => HintCast.IdOf(GetType()); public string TypeName => "System.Guid"; public bool Cast(object data, out object target) => HintCast.Cast(data, "guid", out target); }

  // Geometry and annotation hints pass on data whose type (or a base type) has the hinted name.
  public class GH_Point3dHint : IGH_TypeHint { public Guid HintID => HintCast.IdOf(GetType()); public string TypeName => "Point3d"; public bool Cast(object data, out object target) => HintCast.ByTypeName(data, "Point3d", out target); }
  public class GH_Vector3dHint : IGH_TypeHint { public Guid HintID => HintCast.IdOf(GetType()); public string TypeName => "Vector3d"; public bool Cast(object data, out object target) => HintCast.ByTypeName(data, "Vector3d", out target); }
  public class GH_PlaneHint : IGH_TypeHint { public Guid HintID => HintCast.IdOf(GetType()); public string TypeName => "Plane"; public bool Cast(object data, out object target) => HintCast.ByTypeName(data, "Plane", out target); }
  public class GH_IntervalHint : IGH_TypeHint { public Guid HintID => HintCast.IdOf(GetType()); public string TypeName => "Interval"; public bool Cast(object data, out object target) => HintCast.ByTypeName(data, "Interval", out target); }
  public class GH_UVIntervalHint : IGH_TypeHint { public Guid HintID => HintCast.IdOf(GetType()); public string TypeName => "UVInterval"; public bool Cast(object data, out object target) => HintCast.ByTypeName(data, "UVInterval", out target); }
  public class GH_Rectangle3dHint : IGH_TypeHint { public Guid HintID => HintCast.IdOf(GetType()); public string TypeName => "Rectangle3d"; public bool Cast(object data, out object target) => HintCast.ByTypeName(data, "Rectangle3d", out target); }
  public class GH_BoxHint : IGH_TypeHint { public Guid HintID => HintCast.IdOf(GetType()); public string TypeName => "Box"; public bool Cast(object data, out object target) => HintCast.ByTypeName(data, "Box", out target); }
  public class GH_TransformHint : IGH_TypeHint { public Guid HintID => HintCast.IdOf(GetType()); public string TypeName => "Transform"; public bool Cast(object data, out object target) => HintCast.ByTypeName(data, "Transform", out target); }
  public class GH_LineHint : IGH_TypeHint { public Guid HintID => HintCast.IdOf(GetType()); public string TypeName => "Line"; public bool Cast(object data, out object target) => HintCast.ByTypeName(data, "Line", out target); }
  public class GH_CircleHint : IGH_TypeHint { public Guid HintID => HintCast.IdOf(GetType()); public string TypeName => "Circle"; public bool Cast(object data, out object target) => HintCast.ByTypeName(data, "Circle", out target); }
  public class GH_ArcHint : IGH_TypeHint { public Guid HintID => HintCast.IdOf(GetType()); public string TypeName => "Arc"; public bool Cast(object data, out object target) => HintCast.ByTypeName(data, "Arc", out target); }
  public class GH_PolylineHint : IGH_TypeHint { public Guid HintID => HintCast.IdOf(GetType()); public string TypeName => "Polyline"; public bool Cast(object data, out object target) => HintCast.ByTypeName(data, "Polyline", out target); }
  public class GH_CurveHint : IGH_TypeHint { public Guid HintID => HintCast.IdOf(GetType()); public string TypeName => "Curve"; public bool Cast(object data, out object target) => HintCast.ByTypeName(data, "Curve", out target); }
  public class GH_SurfaceHint : IGH_TypeHint { public Guid HintID => HintCast.IdOf(GetType()); public string TypeName => "Surface"; public bool Cast(object data, out object target) => HintCast.ByTypeName(data, "Surface", out target); }
  public class GH_ExtrusionHint : IGH_TypeHint { public Guid HintID => HintCast.IdOf(GetType()); public string TypeName => "Extrusion"; public bool Cast(object data, out object target) => HintCast.ByTypeName(data, "Extrusion", out target); }
  public class GH_BrepHint : IGH_TypeHint { public Guid HintID => HintCast.IdOf(GetType()); public string TypeName => "Brep"; public bool Cast(object data, out object target) => HintCast.ByTypeName(data, "Brep", out target); }
  public class GH_SubDHint : IGH_TypeHint { public Guid HintID => HintCast.IdOf(GetType()); public string TypeName => "SubD"; public bool Cast(object data, out object target) => HintCast.ByTypeName(data, "SubD", out target); }
  public class GH_MeshHint : IGH_TypeHint { public Guid HintID => HintCast.IdOf(GetType()); public string TypeName => "Mesh"; public bool Cast(object data, out object target) => HintCast.ByTypeName(data, "Mesh", out target); }
  public class GH_PointCloudHint : IGH_TypeHint { public Guid HintID => HintCast.IdOf(GetType()); public string TypeName => "PointCloud"; public bool Cast(object data, out object target) => HintCast.ByTypeName(data, "PointCloud", out target); }
  public class GH_GeometryBaseHint : IGH_TypeHint { public Guid HintID => HintCast.IdOf(GetType()); public string TypeName => "GeometryBase"; public bool Cast(object data, out object target) => HintCast.ByTypeName(data, "GeometryBase", out target); }
  public class GH_HatchHint : IGH_TypeHint { public Guid HintID => HintCast.IdOf(GetType()); public string TypeName => "Hatch"; public bool Cast(object data, out object target) => HintCast.ByTypeName(data, "Hatch", out target); }
  public class GH_TextDotHint : IGH_TypeHint { public Guid HintID => HintCast.IdOf(GetType()); public string TypeName => "TextDot"; public bool Cast(object data, out object target) => HintCast.ByTypeName(data, "TextDot", out target); }
  public class GH_TextEntityHint : IGH_TypeHint { public Guid HintID => HintCast.IdOf(GetType()); public string TypeName => "TextEntity"; public bool Cast(object data, out object target) => HintCast.ByTypeName(data, "TextEntity", out target); }
  public class GH_LeaderHint : IGH_TypeHint { public Guid HintID => HintCast.IdOf(GetType()); public string TypeName => "Leader"; public bool Cast(object data, out object target) => HintCast.ByTypeName(data, "Leader", out target); }
  public class GH_DimensionHint : IGH_TypeHint { public Guid HintID => HintCast.IdOf(GetType()); public string TypeName => "Dimension"; public bool Cast(object data, out object target) => HintCast.ByTypeName(data, "Dimension", out target); }
  public class GH_AnnotationBaseHint : IGH_TypeHint { public Guid HintID => HintCast.IdOf(GetType()); public string TypeName => "AnnotationBase"; public bool Cast(object data, out object target) => HintCast.ByTypeName(data, "AnnotationBase", out target); }
  public class LS_OnCurveHint : IGH_TypeHint { public Guid HintID => HintCast.IdOf(GetType()); public string TypeName => "OnCurve"; public bool Cast(object data, out object target) => HintCast.ByTypeName(data, "OnCurve", out target); }
  public class LS_OnSurfaceHint : IGH_TypeHint { public Guid HintID => HintCast.IdOf(GetType()); public string TypeName => "OnSurface"; public bool Cast(object data, out object target) => HintCast.ByTypeName(data, "OnSurface", out target); }
  public class LS_OnBrepHint : IGH_TypeHint { public Guid HintID => HintCast.IdOf(GetType()); public string TypeName => "OnBrep"; public bool Cast(object data, out object target) => HintCast.ByTypeName(data, "OnBrep", out target); }
  public class LS_OnMeshHint : IGH_TypeHint { public Guid HintID => HintCast.IdOf(GetType()); public string TypeName => "OnMesh"; public bool Cast(object data, out object target) => HintCast.ByTypeName(data, "OnMesh", out target); }

  internal static class HintCast
  {
    /// <summary>A hint's id: the same for a hint type in every run (made from its full name).</summary>
    public static Guid IdOf(Type type)
    {
      // The id is hashed from the hint type's full name in this stub, unlike the node editor,
      // where each hint class returns a fixed Guid of its own.
      using (var md5 = System.Security.Cryptography.MD5.Create())
        return new Guid(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(type.FullName)));
    }

    public static bool ByTypeName(object data, string name, out object target)
    {
      target = null;
      // Only data whose own type or a base type has the hinted name passes in this stub; the node
      // editor's hints also convert goo wrappers to the hinted type, so a wrapped point is turned
      // down here but cast there.
      for (var type = data?.GetType(); type != null; type = type.BaseType)
      {
        if (type.Name == name)
        {
          target = data;
          return true;
        }
      }
      return false;
    }

    /// <summary>Converts plain values (numbers, text, booleans) the way a script expects them; false when they do not convert.</summary>
    public static bool Cast(object data, string kind, out object target)
    {
      target = null;
      if (data == null)
        return false;
      var culture = CultureInfo.InvariantCulture;
      try
      {
        // Plain .NET conversion is used in this stub, while the node editor's hints go through its
        // own converter, which also unwraps goo; a wrapped number therefore fails to become an int
        // or double here, since such goo is not convertible by Convert.
        switch (kind)
        {
          case "bool":
            target = data is string s ? bool.Parse(s.Trim()) : Convert.ToBoolean(data, culture);
            break;
          case "int":
            target = data is double d ? (int)Math.Round(d) : Convert.ToInt32(data, culture);
            break;
          case "double":
            target = Convert.ToDouble(data, culture);
            break;
          case "string":
            target = Convert.ToString(data, culture);
            break;
          case "complex":
            target = data is Complex c ? c : new Complex(Convert.ToDouble(data, culture), 0);
            break;
          case "datetime":
            target = data is DateTime t ? t : DateTime.Parse(Convert.ToString(data, culture), culture);
            break;
          case "color":
            target = data is Color col ? col : Color.FromName(Convert.ToString(data, culture));
            break;
          case "guid":
            target = data is Guid g ? g : new Guid(Convert.ToString(data, culture));
            break;
        }
      }
      catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
      {
        return false;
      }
      return target != null;
    }
  }
}
