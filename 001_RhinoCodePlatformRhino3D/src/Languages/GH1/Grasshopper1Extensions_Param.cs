/*
 * Builds Grasshopper 1 parameter objects that match the value type of a script parameter or
 * converter, and copies persistent data into them. Public CreateParameter overloads call
 * TryCreateParameter, which sends goo types and plain .NET types down separate mapping chains;
 * when no mapping is found, the overloads fall back to Param_GenericObject. On Rhino 8 and later,
 * types without a fixed mapping are matched against parameters built from the registered component
 * proxies. Persistent data is copied through reflection into a GH_Structure of the parameter's own
 * goo type, keeping every path. The only shared state is the two cached Type fields.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Numerics;
using System.Reflection;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;

using Rhino.Geometry;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;

using RhinoCodePlatform.Rhino3D.Languages.GH1.Converters;
using RhinoCodePlatform.GH;
using RhinoCodePlatform.Rhino3D.Languages.GH1.Params;

namespace RhinoCodePlatform.Rhino3D.Languages.GH1
{
  public static class Grasshopper1Extensions_Param
  {
    /// <summary>
    /// Used by GetGHParams to keep only those proxies whose type is a parameter type.
    /// </summary>
    private static readonly Type s_paramType = typeof(IGH_Param);
    /// <summary>
    /// Used to find the EnsurePath and Append overloads that take a GH_Path argument.
    /// </summary>
    private static readonly Type s_structPathType = typeof(GH_Path);

    /// <summary>
    /// Matches non-public instance members only, so a public ValueType property or m_value field on
    /// a goo type is not found.
    /// </summary>
    private const BindingFlags FLAGS = BindingFlags.NonPublic | BindingFlags.Instance;

    /// <summary>
    /// Creates a <see cref="IGH_Param"/> from the <see cref="ScriptParam"/>.
    /// When Grasshopper 1 is not supported this method returns null.
    /// </summary>
    /// <param name="scriptParam">The <see cref="ScriptParam"/> to create the <see cref="IGH_Param"/> from.</param>
    /// <param name="majorVersion">The major version of Rhino. If not specified, the current version is used.</param>
    /// <returns></returns>
    public static IGH_Param CreateParameter(this RhinoCodePlatform.GH.ScriptParam scriptParam, int majorVersion = -1)
    {
      // Whether or not the data copy succeeds, the created parameter is returned; copy errors are
      // logged only.
      if (TryCreateParameter(scriptParam, out IGH_Param param, majorVersion))
      {
        TrySetPersistentData(param, scriptParam);
        return param;
      }

      param = new Param_GenericObject();
      TrySetPersistentData(param, scriptParam);
      return param;
    }

    public static IGH_Param CreateParameter(this IParamValueConverter converter, GH_Structure<IGH_Goo> data, int majorVersion = -1)
    {
      // Items in data whose type does not fit the new parameter's Type are dropped, not converted.
      var param = converter.CreateParameter(majorVersion);
      TrySetPersistentData(param, data);
      return param;
    }

    public static IGH_Param CreateParameter(this IParamValueConverter converter, int majorVersion = -1)
    {
      // Only a FilePathConverter turns a string target into Param_FilePath instead of
      // Param_String.
      var kind = converter is FilePathConverter ? ScriptParamKind.FilePath : ScriptParamKind.Generic;

      if (TryCreateParameter(converter.TargetType.Type, out IGH_Param param, kind, majorVersion))
      {
        return param;
      }

      return new Param_GenericObject();
    }

    public static bool TryCreateParameter(this RhinoCodePlatform.GH.ScriptParam scriptParam, out IGH_Param param, int majorVersion = -1)
    {
      // For list or tree access, a generic type is reduced to its first argument, so List<Curve>
      // maps to a curve parameter.
      var type = ParseType(scriptParam.ValueType.Type, scriptParam.Access);
      return TryCreateParameter(type, out param, scriptParam.Kind, majorVersion);
    }

    private static bool TryCreateParameter(
      Type type, out IGH_Param param, ScriptParamKind kind = ScriptParamKind.Generic, int majorVersion = -1
    )
    {
      param = null;
      // A value of -1 means the running Rhino major version.
      majorVersion = majorVersion == -1 ? Rhino.RhinoApp.Version.Major : majorVersion;

      // Looks the interface up by its simple name, IGH_Goo, to decide whether the type is a goo
      // wrapper.
      if (null != type.GetInterface(nameof(IGH_Goo)))
      {
        return TryCreateParamFromGooType(type, majorVersion, kind, out param);
      }

      return TryCreateParamFromType(type, majorVersion, kind, out param);
    }

    private static Type ParseType(Type type, RhinoCodePlatform.GH.ScriptParamAccess access)
    {
      // Item access keeps the type whole, so List<Curve> declared as item access is mapped as
      // List<Curve> itself.
      if (access != RhinoCodePlatform.GH.ScriptParamAccess.Item)
      {
        if (type.IsGenericType)
        {
          var genericArguments = type.GetGenericArguments();
          if (null != genericArguments && genericArguments.Length >= 1)
          {
            return genericArguments[0];
          }
        }
      }

      return type;
    }

    private static bool TryCreateParamFromGooType(Type gooType, int majorVersion, ScriptParamKind kind, out IGH_Param param)
    {
      param = null;

      // Each test asks whether the requested type accepts the named goo, so an interface or base
      // class matches the first goo it is assignable from, and the order of these checks decides
      // the result.
      if (majorVersion >= 8)
      {
        if (gooType.IsAssignableFrom(typeof(GH_Boolean)))
        {
          param = new Param_Boolean();
          return true;
        }
        
        if (gooType.IsAssignableFrom(typeof(GH_Number)))
        {
          param = new Param_Number();
          return true;
        }
        
        if (gooType.IsAssignableFrom(typeof(GH_Integer)))
        {
          param = new Param_Integer();
          return true;
        }

        if (gooType.IsAssignableFrom(typeof(GH_String)))
        {
          param = kind == ScriptParamKind.FilePath ? new Param_FilePath() : new Param_String();
          return true;
        }

        // Requires an exact type match with the Type reported by a registered parameter.
        foreach (var proxy in GetGHParams())
        {
          if (proxy.Type == gooType)
          {
            param = proxy;
            return true;
          }
        }

        return false;
      }

      // Before Rhino 8 the goo is unwrapped to its value type and mapped like a plain type; on
      // Rhino 7 this stops at the built-in list.
      if (TryGetDataTypeFromGoo(gooType, out Type type))
      {
        if (TryCreateParamFromType(type, majorVersion, kind, out param))
        {
          return true;
        }
      }
    
      return false;
    }

    private static bool TryCreateParamFromType(Type type, int majorVersion, ScriptParamKind kind, out IGH_Param param)
    {
      param = null;

      // Below Rhino 7 no type is mapped, so callers fall back to a generic parameter.
      if (majorVersion < 7)
        return false;

      // IsAssignableFrom(typeof(object)) is true only for object, so object returns false here and
      // the caller falls back.
      if (type.IsAssignableFrom(typeof(object)))
        return false;

      // As with goo types, these tests ask whether the requested type accepts the listed type, so
      // an interface type takes the first listed type that implements it.
      if (type.IsAssignableFrom(typeof(bool)))
      {
        param = new Param_Boolean();
        return true;
      }
      
      if (type.IsAssignableFrom(typeof(int)))
      {
        param = new Param_Integer();
        return true;
      }
      
      if (type.IsAssignableFrom(typeof(double)))
      {
        param = new Param_Number();
        return true;
      }
      
      if (type.IsAssignableFrom(typeof(string)))
      {
        param = kind == ScriptParamKind.FilePath ? new Param_FilePath() : new Param_String();
        return true;
      }
      
      if (type.IsAssignableFrom(typeof(Guid)))
      {
        param = new Param_Guid();
        return true;
      }
      
      if (type.IsAssignableFrom(typeof(Color)))
      {
        param = new Param_Colour();
        return true;
      }
      
      if (type.IsAssignableFrom(typeof(Complex)))
      {
        param = new Param_Complex();
        return true;
      }
      
      if (type.IsAssignableFrom(typeof(Interval)))
      {
        param = new Param_Interval();
        return true;
      }
      
      if (type.IsAssignableFrom(typeof(Transform)))
      {
        param = new Param_Transform();
        return true;
      }
      
      if (type.IsAssignableFrom(typeof(Vector3d)))
      {
        param = new Param_Vector();
        return true;
      }
      
      if (type.IsAssignableFrom(typeof(Point3d)))
      {
        param = new Param_Point();
        return true;
      }
      
      if (type.IsAssignableFrom(typeof(Box)))
      {
        param = new Param_Box();
        return true;
      }
      
      if (type.IsAssignableFrom(typeof(Plane)))
      {
        param = new Param_Plane();
        return true;
      }
      
      if (type.IsAssignableFrom(typeof(Rectangle3d)))
      {
        param = new Param_Rectangle();
        return true;
      }
      
      if (type.IsAssignableFrom(typeof(Circle)))
      {
        param = new Param_Circle();
        return true;
      }
      
      if (type.IsAssignableFrom(typeof(Line)))
      {
        param = new Param_Line();
        return true;
      }

      if (type.IsAssignableFrom(typeof(Arc)))
      {
        param = new Param_Arc();
        return true;
      }

      // Point list types are resolved by the converter's own helper before the general geometry
      // checks.
      if (Point3dListConverter.TryCreateParamFromType(type, out param))
      {
        return true;
      }

      // geometry
      if (type.IsAssignableFrom(typeof(GeometryBase)))
      {
        param = new Param_Geometry();
        return true;
      }
      
      if (type.IsAssignableFrom(typeof(Brep)))
      {
        param = new Param_Brep();
        return true;
      }
      
      // Polyline is not a Curve subclass, so it is listed separately to get a curve parameter.
      if (type.IsAssignableFrom(typeof(Curve)) || type.IsAssignableFrom(typeof(Polyline)))
      {
        param = new Param_Curve();
        return true;
      }
      
      if (type.IsAssignableFrom(typeof(Mesh)))
      {
        param = new Param_Mesh();
        return true;
      }
      
      if (type.IsAssignableFrom(typeof(SubD)))
      {
        param = new Param_SubD();
        return true;
      }

      if (type.IsAssignableFrom(typeof(Surface)))
      {
        param = new Param_Surface();
        return true;
      }

      // Rhino 7 stops here; the exact-type numeric mappings and proxy scan below need Rhino 8.
      if (majorVersion < 8)
      {
        return false;
      }

      if (typeof(bool) == type)
      {
        param = new Param_Boolean();
        return true;
      }

      // Exact matches for numeric types the earlier checks miss, e.g. float or long map to
      // Param_Number and short or char to Param_Integer.
      if (typeof(float) == type || typeof(double) == type || typeof(long) == type || typeof(ulong) == type)
      {
        param = new Param_Number();
        return true;
      }

      if (typeof(int) == type || typeof(uint) == type || typeof(short) == type || typeof(ushort) == type || typeof(char) == type)
      {
        param = new Param_Integer();
        return true;
      }

      if (typeof(object) == type)
      {
        param = new Param_GenericObject();
        return true;
      }

      if (typeof(string) == type)
      {
        param = new Param_String();
        return true;
      }

      // Last resort: each registered parameter's goo type is unwrapped and compared exactly with
      // the requested type.
      foreach (var proxy in GetGHParams())
      {
        if (TryGetDataTypeFromGoo(proxy.Type, out Type dataType) && dataType == type)
        {
          param = proxy;
          return true;
        }
      }

      return false;
    }

    private static bool TryGetDataTypeFromGoo(Type gooType, out Type dataType)
    {
      dataType = null;

      // Abstract types and interfaces cannot be instantiated, so their value type cannot be read.
      if (null == gooType || gooType.IsAbstract || gooType.IsInterface)
      {
        return false;
      }

      if (typeof(IGH_Goo).IsAssignableFrom(gooType))
      {
        try
        {
          // Needs a parameterless constructor; any exception in this block is swallowed and the
          // method returns false.
          var instance = (IGH_Goo) Activator.CreateInstance(gooType);
          var property = gooType.GetProperty("ValueType", FLAGS);
          if (null != property)
          {
            dataType = (Type) property.GetValue(instance);
            return true;
          }

          // When no ValueType property is found, the declared type of the m_value field is used
          // instead.
          var field = gooType.GetField("m_value", FLAGS);
          if (null != field)
          {
            dataType = field.FieldType;
            return true;
          }
        }
        catch
        {
        }
      }

      return false;
    }

    private static IEnumerable<IGH_Param> GetGHParams()
    {
      // Lazy iterator that constructs a fresh parameter for each qualifying proxy on every
      // enumeration, so a returned parameter belongs to the caller.
      foreach (var proxy in Instances.ComponentServer.ObjectProxies)
      {
        var type = proxy.Type;
        if (false == s_paramType.IsAssignableFrom(type))
          continue;
        if (type.IsGenericType)
          continue;
        if (type.IsAbstract)
          continue;
        // Types without a public parameterless constructor are skipped, because
        // Activator.CreateInstance below needs one.
        if (null == type.GetConstructor(new Type[0]))
          continue;
        // Names containing _obsolete in any letter case are skipped, as are instances whose
        // Obsolete flag is set.
        if (type.Name.ToLower().Contains("_obsolete"))
          continue;

        IGH_Param param = null;
        try
        {
          param = (IGH_Param) Activator.CreateInstance(type);
        }
        catch (Exception ex)
        {
          // A failing constructor only logs at debug level; the proxy is then skipped.
          RhinoCode.Logger.Debug($"Error creating instance of {type} | {ex}");
        }

        if (null == param || param.Obsolete)
          continue;

        yield return param;
      }
    }

    private static bool TrySetPersistentData(IGH_Param param, GH_Structure<IGH_Goo> data)
    {
      try
      {
        // Any exception from the reflective copy is logged as an error and turned into a false
        // result.
        SetPersistentData(param, data);
        return true;
      }
      catch (Exception e)
      {
        var message = $"Error setting persistent data from to {param}";
        RhinoCode.Logger.Error($"{message} | {e}");
      }
      return false;
    }

    private static bool TrySetPersistentData(IGH_Param param, RhinoCodePlatform.GH.ScriptParam fromParam)
    {
      try
      {
        // Only a GH_ScriptParam carries persistent data; other script params return false without
        // logging.
        if (fromParam is GH_ScriptParam ghp)
        {
          SetPersistentData(param, ghp.PersistentData);
          return true;
        }
      }
      catch (Exception e)
      {
        var message = $"Error setting persistent data from {fromParam} to {param}";
        RhinoCode.Logger.Error($"{message} | {e}");
      }
      return false;
    }
    
    private static void SetPersistentData(IGH_Param param, GH_Structure<IGH_Goo> data)
    {
      // Builds the structure type from the parameter's goo type, e.g. Param_Number with type
      // GH_Number needs a GH_Structure<GH_Number>.
      var structType = typeof(GH_Structure<>).MakeGenericType(param.Type);
      // If the parameter has no SetPersistentData overload for that structure, nothing is copied
      // and no error is raised.
      var methodInfo = param.GetType().GetMethod("SetPersistentData", new[] { structType });
      if (null != methodInfo)
      {
        var structure = Activator.CreateInstance(structType);
        var ensurePathMethodInfo = structType.GetMethod("EnsurePath", new[] { s_structPathType });
        var addMethodInfo = structType.GetMethod("Append", new[] { param.Type, s_structPathType });

        // EnsurePath runs for every source path, so a branch whose items are all filtered out
        // still appears as an empty branch.
        for (int i = 0; i < data.PathCount; i++)
        {
          var path = data.Paths[i];
          ensurePathMethodInfo.Invoke(structure, new object[] { path });

          var list = data.get_DataList(path);
          foreach (var obj in list)
          {
            // Items are filtered by runtime type, e.g. a GH_Integer is not added to a Param_Number
            // structure.
            if (param.Type.IsAssignableFrom(obj.GetType()))
            {
              addMethodInfo.Invoke(structure, new object[] { obj, path });
            }
          }
        }

        // Hands the filled structure to the parameter in a single call, after every path has been
        // processed.
        methodInfo.Invoke(param, new object[] { structure });
      }
    }
  }
}
