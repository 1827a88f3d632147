/*
 * Restricts a script parameter to Rhino geometry using two masks: an ObjectType flag set, and a
 * long whose bit n admits annotation type n. TryCreateParameter turns the masks into a Grasshopper
 * parameter. It picks a specific parameter only when exactly one object flag, or exactly one
 * annotation bit, is set, and otherwise falls back to a generic geometry parameter. TryCreateGoo
 * checks incoming goo or raw RhinoCommon geometry against the masks and wraps accepted raw values
 * in the matching goo type. Every constructor that fills the masks, and Read, ends with
 * ResetFlags, so the stored object mask never keeps the Extrusion flag.
 */
using Grasshopper;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Rhino.Runtime.Code.Serialization;
using System;
using System.Reflection;
using System.Text;

namespace RhinoCodePlatform.Rhino3D.GH1.Params
{
  sealed class GH_GeometricGooConstraint : ParamConstraint
  {
    const BindingFlags FLAGS = BindingFlags.Instance | BindingFlags.NonPublic;

    /// <summary>
    /// Object-type flags admitted; a zero mask makes TryCreateParameter emit the generic object
    /// parameter.
    /// </summary>
    Rhino.DocObjects.ObjectType _geomTypes;
    /// <summary>
    /// Annotation bit mask: bit n set admits annotations whose AnnotationType has integer value n,
    /// as tested in PassesAnnotationFilter and listed in ToString.
    /// </summary>
    long _anotTypes;

    /// <summary>
    /// Used by deserialization; both masks stay zero until Read fills them.
    /// </summary>
    [Rhino.Runtime.Code.Serialization.DataConstructor]
    GH_GeometricGooConstraint() { }

    public GH_GeometricGooConstraint(Rhino.DocObjects.ObjectType objTypes, long annotationTypes)
    {
      _geomTypes = objTypes;
      _anotTypes = annotationTypes;
      ResetFlags();
    }

    /// <summary>
    /// Copies the masks from the contextual component's non-public GeometryFilter and
    /// AnnotationTypeFilter properties by reflection; if a property is absent, GetProperty returns
    /// null and the GetValue call throws.
    /// </summary>
    public GH_GeometricGooConstraint(ContextualComponents.GetGeometryParameter geomParam)
    {
      var t = typeof(ContextualComponents.GetGeometryParameter);

      _geomTypes = (Rhino.DocObjects.ObjectType)t.GetProperty("GeometryFilter", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(geomParam);
      // The filter is unboxed as int, so the property must hold an int; it is then widened to
      // long.
      _anotTypes = (int)t.GetProperty("AnnotationTypeFilter", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(geomParam);
      ResetFlags();
    }

    public override bool TryCreateParameter(out Grasshopper.Kernel.IGH_Param param)
    {
      // An empty mask gets the generic object parameter.
      if (_geomTypes == Rhino.DocObjects.ObjectType.None)
      {
        param = new Grasshopper.Kernel.Parameters.Param_GenericObject();
        return true;
      }

      // The switch compares the whole mask, so only a single flag matches a case; e.g. Curve |
      // Surface matches none and reaches the generic geometry parameter at the end.
      switch (_geomTypes)
      {
        case Rhino.DocObjects.ObjectType.Point:
        param = new Grasshopper.Kernel.Parameters.Param_Point();
        return true;
        case Rhino.DocObjects.ObjectType.PointSet:
        param = new Grasshopper.Kernel.Parameters.Param_PointCloud();
        return true;
        case Rhino.DocObjects.ObjectType.Curve:
        param = new Grasshopper.Kernel.Parameters.Param_Curve();
        return true;
        case Rhino.DocObjects.ObjectType.Surface:
        param = new Grasshopper.Kernel.Parameters.Param_Surface();
        return true;
        case Rhino.DocObjects.ObjectType.Brep:
        param = new Grasshopper.Kernel.Parameters.Param_Brep();
        return true;
        case Rhino.DocObjects.ObjectType.Extrusion:
        param = new Grasshopper.Kernel.Parameters.Param_Extrusion();
        return true;
        case Rhino.DocObjects.ObjectType.Mesh:
        param = new Grasshopper.Kernel.Parameters.Param_Mesh();
        return true;
        case Rhino.DocObjects.ObjectType.SubD:
        param = new Grasshopper.Kernel.Parameters.Param_SubD();
        return true;
        case Rhino.DocObjects.ObjectType.InstanceReference:
        param = new Grasshopper.Kernel.Parameters.Param_InstanceReference();
        return true;
        case Rhino.DocObjects.ObjectType.TextDot:
        param = new Grasshopper.Kernel.Parameters.Param_TextDot();
        return true;
        case Rhino.DocObjects.ObjectType.Hatch:
        param = new Grasshopper.Kernel.Parameters.Param_Hatch();
        return true;
        case Rhino.DocObjects.ObjectType.Annotation:

        // Same rule for annotations: the mask must equal exactly one bit, and some pairs of bits
        // share a parameter; zero or two or more bits fall to default.
        switch (_anotTypes)
        {
          case (1L << 1):
          case (1L << 5):
          param = new Grasshopper.Kernel.Parameters.Param_LinearDimension();
          return true;

          case (1L << 2):
          case (1L << 11):
          param = new Grasshopper.Kernel.Parameters.Param_AngularDimension();
          return true;

          case (1L << 3):
          case (1L << 4):
          param = new Grasshopper.Kernel.Parameters.Param_RadialDimension();
          return true;

          case (1L << 6):
          param = new Grasshopper.Kernel.Parameters.Param_OrdinateDimension();
          return true;

          case (1L << 8):
          param = new Grasshopper.Kernel.Parameters.Param_Centermark();
          return true;

          case (1L << 9):
          param = new Grasshopper.Kernel.Parameters.Param_TextEntity();
          return true;

          case (1L << 10):
          param = new Grasshopper.Kernel.Parameters.Param_Leader();
          return true;

          default:
          param = new Grasshopper.Kernel.Parameters.Param_Geometry();
          return true;
        }
      }

      // Combined or unmatched object masks; every path returns true, so callers always receive a
      // parameter.
      param = new Grasshopper.Kernel.Parameters.Param_Geometry();
      return true;
    }

    /// <summary>
    /// Returns true with null goo for null input, true with goo when the value passes the masks,
    /// and false when it is rejected or has no matching case.
    /// </summary>
    protected override bool TryCreateGoo(object value, out Grasshopper.Kernel.Types.IGH_Goo goo)
    {
      goo = null;
      if (value == null)
        return true;

      if (value is Grasshopper.Kernel.Types.IGH_Goo igh)
      {
        // Goo whose script value is neither GeometryBase nor a point struct keeps None, and
        // HasFlag(None) is true for every mask, so such goo passes through unchanged.
        Rhino.DocObjects.ObjectType rt = Rhino.DocObjects.ObjectType.None;
        switch (igh.ScriptVariable())
        {
          case Rhino.Geometry.GeometryBase geometry:
          rt = geometry.ObjectType;
          break;

          // Every point struct counts as Point here, although only Point3d is handled among the
          // raw values below.
          case Rhino.Geometry.Point2d: case Rhino.Geometry.Point2f:
          case Rhino.Geometry.Point3d: case Rhino.Geometry.Point3f:
          case Rhino.Geometry.Point4d:
          rt = Rhino.DocObjects.ObjectType.Point;
          break;
        }

        if (PassesObjectFilter(rt))
        {
          goo = igh;
          return true;
        }

        return false;
      }

      // Raw values: each case tests its object flag, or the annotation masks, and wraps the value
      // in its goo type.
      switch (value)
      {
        case Rhino.Geometry.Point3d pt:
        {
          if (PassesObjectFilter(Rhino.DocObjects.ObjectType.Point))
          {
            goo = new GH_Point(pt);
            return true;
          }
          return false;
        }
        case Rhino.Geometry.PointCloud pc:
        {
          if (PassesObjectFilter(Rhino.DocObjects.ObjectType.PointSet))
          {
            goo = new GH_PointCloud(pc);
            return true;
          }
          return false;
        }
        case Rhino.Geometry.Curve crv:
        {
          if (PassesObjectFilter(Rhino.DocObjects.ObjectType.Curve))
          {
            goo = new GH_Curve(crv);
            return true;
          }
          return false;
        }
        // Extrusion must come before Surface because Extrusion derives from Surface in
        // RhinoCommon, and the Surface case would otherwise take it.
        case Rhino.Geometry.Extrusion srf:
        {
          if (PassesObjectFilter(Rhino.DocObjects.ObjectType.Extrusion))
          {
            goo = new GH_Extrusion(srf);
            return true;
          }
          return false;
        }
        case Rhino.Geometry.Surface srf:
        {
          if (PassesObjectFilter(Rhino.DocObjects.ObjectType.Surface))
          {
            goo = new GH_Surface(srf);
            return true;
          }
          return false;
        }
        case Rhino.Geometry.Brep brep:
        {
          if (PassesObjectFilter(Rhino.DocObjects.ObjectType.Brep))
          {
            goo = new GH_Brep(brep);
            return true;
          }
          return false;
        }
        case Rhino.Geometry.SubD subd:
        {
          if (PassesObjectFilter(Rhino.DocObjects.ObjectType.SubD))
          {
            goo = new GH_SubD(subd);
            return true;
          }
          return false;
        }
        case Rhino.Geometry.Mesh mesh:
        {
          if (PassesObjectFilter(Rhino.DocObjects.ObjectType.Mesh))
          {
            goo = new GH_Mesh(mesh);
            return true;
          }
          return false;
        }
        case Rhino.Geometry.Hatch hatch:
        {
          if (PassesObjectFilter(Rhino.DocObjects.ObjectType.Hatch))
          {
            goo = new GH_Hatch(hatch);
            return true;
          }
          return false;
        }
        case Rhino.Geometry.TextDot txtdot:
        {
          if (PassesObjectFilter(Rhino.DocObjects.ObjectType.TextDot))
          {
            goo = new GH_TextDot(txtdot);
            return true;
          }
          return false;
        }
        // Annotation types are checked against both the Annotation object flag and their own bit
        // in _anotTypes.
        case Rhino.Geometry.TextEntity txtentity:
        {
          if (PassesAnnotationFilter(txtentity))
          {
            goo = new GH_TextEntity(txtentity);
            return true;
          }
          return false;
        }
        case Rhino.Geometry.Leader leader:
        {
          if (PassesAnnotationFilter(leader))
          {
            goo = new GH_Leader(leader);
            return true;
          }
          return false;
        }
        case Rhino.Geometry.AngularDimension angularDim:
        {
          if (PassesAnnotationFilter(angularDim))
          {
            goo = new GH_AngularDimension(angularDim);
            return true;
          }
          return false;
        }
        case Rhino.Geometry.LinearDimension linearDim:
        {
          if (PassesAnnotationFilter(linearDim))
          {
            goo = new GH_LinearDimension(linearDim);
            return true;
          }
          return false;
        }
        case Rhino.Geometry.RadialDimension radialDim:
        {
          if (PassesAnnotationFilter(radialDim))
          {
            goo = new GH_RadialDimension(radialDim);
            return true;
          }
          return false;
        }
        case Rhino.Geometry.OrdinateDimension ordDim:
        {
          if (PassesAnnotationFilter(ordDim))
          {
            goo = new GH_OrdinateDimension(ordDim);
            return true;
          }
          return false;
        }
        case Rhino.Geometry.Centermark center:
        {
          if (PassesAnnotationFilter(center))
          {
            goo = new GH_Centermark(center);
            return true;
          }
          return false;
        }
      }
      // Values with no case, including raw point structs other than Point3d, are rejected.
      return false;
    }

    /// <summary>
    /// HasFlag is true when every bit of geomType is set in the mask; e.g. a mask of Curve | Mesh
    /// passes Curve but not Brep.
    /// </summary>
    private bool PassesObjectFilter(Rhino.DocObjects.ObjectType geomType)
    {
      return _geomTypes.HasFlag(geomType);
    }

    private bool PassesAnnotationFilter(Rhino.Geometry.AnnotationBase annotation)
    {
      const Rhino.DocObjects.ObjectType type = Rhino.DocObjects.ObjectType.Annotation;
      if (_geomTypes.HasFlag(type))
      {
        // The bit position is the enum's integer value; e.g. a type with value 3 needs 8 (1L << 3)
        // present in the mask.
        long t = 1L << (int)annotation.AnnotationType;
        if ((_anotTypes & t) == t)
          return true;
      }
      return false;
    }

    public override string ToString()
    {
      // Example: a mask of Point | Curve with no annotation bits gives "Objects: Point, Curve".
      var sb = new StringBuilder("Objects: ");
      bool hadT = false;

      foreach (Rhino.DocObjects.ObjectType t in Enum.GetValues(typeof(Rhino.DocObjects.ObjectType)))
      {
        switch (t)
        {
          // None would always match HasFlag, and Annotation is expanded per annotation bit in the
          // second loop.
          case Rhino.DocObjects.ObjectType.None: continue;
          case Rhino.DocObjects.ObjectType.Annotation: continue;
        }

        if (_geomTypes.HasFlag(t))
        {
          if (hadT)
            sb.Append(", ");
          sb.Append(t.ToString());
          hadT = true;
        }
      }

      // Annotation bits are listed as Annotation-<type> from _anotTypes alone, whether or not the
      // Annotation object flag is set; Unknown is skipped.
      foreach (Rhino.Geometry.AnnotationType t in Enum.GetValues(typeof(Rhino.Geometry.AnnotationType)))
      {
        if (t == Rhino.Geometry.AnnotationType.Unknown)
          continue;

        long l = (1L << (int)t);
        if ((_anotTypes & l) == l)
        {
          if (hadT)
            sb.Append(", ");
          sb.Append(Rhino.DocObjects.ObjectType.Annotation.ToString());
          sb.Append('-');
          sb.Append(t.ToString());
          hadT = true;
        }
      }

      return sb.ToString();
    }

    /// <summary>
    /// Clears only the Extrusion bit from the object mask and leaves the other flags as they are;
    /// called after each assignment of _geomTypes in the constructors and Read.
    /// </summary>
    void ResetFlags()
    {
      const Rhino.DocObjects.ObjectType flagToRemove = Rhino.DocObjects.ObjectType.Extrusion;
      _geomTypes &= ~flagToRemove;
    }

    /// <summary>
    /// Builds a constraint through the data constructor and Read; any exception is logged and
    /// yields false with a null script.
    /// </summary>
    public static bool TryReadConstraint(IReader reader, out IParamConstraint script)
    {
      script = null;
      try
      {
        var con = new GH_GeometricGooConstraint();
        con.Read(reader);
        script = con;

        return true;
      }
      catch (Exception ex)
      {
        Rhino.Runtime.Code.RhinoCode.Logger.Error($"Error deserializing {typeof(GH_GeometricGooConstraint)} | {ex}");
      }
      return false;
    }

    public override void Read(IReader reader)
    {
      // The stored long is narrowed to uint, keeping its low 32 bits, before becoming ObjectType,
      // mirroring the uint cast in Write.
      _geomTypes = (Rhino.DocObjects.ObjectType)(uint)reader.ReadInt64("objects");
      _anotTypes = reader.ReadInt64("annotations");
      ResetFlags();
    }

    public override void Write(IWriter writer)
    {
      // The flags are written as an unsigned 32-bit value widened to long, so they are never
      // negative in storage.
      writer.WriteInt64("objects", (uint)_geomTypes);
      writer.WriteInt64("annotations", _anotTypes);
    }
  }
}
