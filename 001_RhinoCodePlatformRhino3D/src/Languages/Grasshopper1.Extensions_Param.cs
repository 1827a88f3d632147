/*
 * Picks a Grasshopper parameter object for a .NET value type or a Grasshopper goo type, and copies
 * persistent data into the parameters it creates. The static constructor fills two lookup tables:
 * first with fixed entries, then by scanning the public parameter types of the Grasshopper
 * assembly. Each `CreateParameter` overload resolves a type through `TryCreateParameter` and falls
 * back to `Param_GenericObject`. `TryCreateParameter` either looks up goo types directly or
 * unwraps them to their value type, then walks an ordered chain of type tests. `SetPersistentData`
 * then uses reflection to rebuild a data tree typed to the chosen parameter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;

using Rhino.Geometry;
using Rhino.Runtime.Code.Execution;

namespace RhinoCodePlatform.Rhino3D.Languages
{
  public static class Grasshopper1Extensions_Param
  {
    private const System.Reflection.BindingFlags FLAGS = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;

    private static readonly System.Type s_paramType;
    private static readonly System.Type s_structPathType;
    /// <summary>
    /// Maps a goo type to the parameter that holds it. The fixed entries win, because the scan
    /// below skips any goo type that is already a key.
    /// </summary>
    private static readonly Dictionary<System.Type, System.Type> s_gooToGHParam;
    /// <summary>
    /// Maps a plain value type to a parameter, and is consulted only on version 8 and later. The
    /// scan writes through the indexer, so when two goo types wrap the same value type, the one
    /// scanned later replaces the earlier entry.
    /// </summary>
    private static readonly Dictionary<System.Type, System.Type> s_dataToGHParam;

    static Grasshopper1Extensions_Param()
    {
      s_paramType = typeof(IGH_Param);
      s_structPathType = typeof(GH_Path);
      ///////////////////////////////////////
      s_gooToGHParam = new Dictionary<System.Type, System.Type>()
        {
          { typeof(GH_Boolean),  typeof(Param_Boolean) },
          { typeof(GH_Number),   typeof(Param_Number) },
          { typeof(GH_Integer),  typeof(Param_Integer) },
          { typeof(GH_String),   typeof(Param_String) },
        };

      s_dataToGHParam = new Dictionary<Type, Type>()
                        {
                          { typeof(bool), typeof(Param_Boolean) },
                          { typeof(double), typeof(Param_Number) },
                          { typeof(float), typeof(Param_Number) },
                          { typeof(int), typeof(Param_Integer) },
                          { typeof(uint), typeof(Param_Integer) },
                          { typeof(long), typeof(Param_Number) },
                          { typeof(ulong), typeof(Param_Number) },
                          { typeof(short), typeof(Param_Integer) },
                          { typeof(ushort), typeof(Param_Integer) },
                          { typeof(char), typeof(Param_Integer) },
                          { typeof(object), typeof(Param_GenericObject) },
                          { typeof(string), typeof(Param_String) },
                        };

      var assembly = s_paramType.Assembly;

      var paramTypes = assembly.GetExportedTypes();
      foreach (var type in paramTypes)
      {
        // Only concrete, non-generic `IGH_Param` types that have a public parameterless
        // constructor pass, because `Activator.CreateInstance` below needs that constructor.
        if (   s_paramType.IsAssignableFrom(type)
            && !type.IsGenericType
            && !type.IsAbstract
            && type.GetConstructor(Array.Empty<System.Type>()) is not null)
        {
          try
          {
            // The name check runs before construction, so parameters marked obsolete by name are
            // never instantiated. The `Obsolete` property check below catches the rest.
            if (type.Name.ToLower().Contains("_obsolete"))
              continue; //Skip obsolete parameters

            var ghParam = (IGH_Param) Activator.CreateInstance(type);
            if (ghParam.Obsolete)
              continue;

            // The first parameter found for a goo type keeps the entry. This also stops the scan
            // from altering the data table for the four fixed goo types.
            if (s_gooToGHParam.ContainsKey(ghParam.Type))
              continue;
            s_gooToGHParam[ghParam.Type] = type;

            if (TryGetDataTypeFromGoo(ghParam.Type, out var dataType))
              s_dataToGHParam[dataType] = type;
          }
          catch (Exception exception)
          {
            // A parameter that throws while being built or inspected is logged at debug level and
            // skipped, and the scan goes on.
            Rhino.Runtime.Code.RhinoCode.Logger.Debug($"Error creating instance of {type} | {exception}");
          }
        }
      }
    }

    /// <summary>
    /// Whether the specific parameter or the generic fallback is returned, the script parameter's
    /// persistent data is copied into it. A copy failure is logged, not thrown.
    /// </summary>
    public static IGH_Param CreateParameter(this GH.ScriptParam scriptParam, int majorVersion = -1)
    {
      if (scriptParam.TryCreateParameter(out var param, majorVersion))
      {
        TrySetPersistentData(param, scriptParam);
        return param;
      }

      param = new Param_GenericObject();
      TrySetPersistentData(param, scriptParam);
      return param;
    }

    /// <summary>
    /// Builds the parameter through the converter overload below, then copies the given data tree
    /// into it.
    /// </summary>
    public static IGH_Param CreateParameter(this IParamValueConverter converter, GH_Structure<IGH_Goo> data, int majorVersion = -1)
    {
      var param = converter.CreateParameter(majorVersion);
      TrySetPersistentData(param, data);
      return param;
    }

    public static IGH_Param CreateParameter(this IParamValueConverter converter, int majorVersion = -1)
    {
      var kind = GH.ScriptParamKind.Default;
      // Only a file-path converter changes the kind. A string target then becomes `Param_FilePath`
      // instead of `Param_String`.
      switch (converter)
      {
        case GH1.Converters.FilePathConverter:
          kind = GH.ScriptParamKind.PathString;
          break;
      }

      if (TryCreateParameter(converter.TargetType.Type, out var param, kind, majorVersion))
        return param;

      return new Param_GenericObject();
    }


    public static bool TryCreateParameter(this GH.ScriptParam scriptParam, out IGH_Param param, int majorVersion = -1)
    {
      // For list or tree access, the parameter is typed by the element type rather than by the
      // collection type.
      var type = ParseType(scriptParam.ValueType.Type, scriptParam.Access);

      return TryCreateParameter(type, out param, scriptParam.Kind, majorVersion);
    }

    private static bool TryCreateParameter(
      this System.Type type, out IGH_Param param,
      GH.ScriptParamKind kind = GH.ScriptParamKind.Default,
      int majorVersion = -1)
    {
      param        = null;
      // A value of -1 means the running Rhino major version is used for all version gates below.
      majorVersion = ( -1 == majorVersion ) ? ( Rhino.RhinoApp.Version.Major ) : ( majorVersion );

      //// If we got explicit GooType
      if (type.GetInterface("IGH_Goo") is not null)
      {
        //Create Goo on  8+
        if (majorVersion >= 8 && s_gooToGHParam.TryGetValue(type, out var gooParamType))
        {
          // On 8+ a string goo combined with the path kind yields a file-path parameter. For
          // example, `GH_String` maps to `Param_String`, which is then swapped for
          // `Param_FilePath`.
          var isString = gooParamType == typeof(Param_String);
          if (isString && GH.ScriptParamKind.PathString == kind)
            gooParamType = typeof(Param_FilePath);

          param = (IGH_Param)Activator.CreateInstance(gooParamType);
          return true;
        }

        //Otherwise try more hardcore approaches
        if (TryGetDataTypeFromGoo(type, out var dataFromGoo)
            && TryCreateParamFromType(dataFromGoo, majorVersion, kind, out param))
          return true;

        return false;
      }

      //Try with the original if it fails
      if (TryCreateParamFromType(type, majorVersion, kind, out param))
        return true;

      return false;
    }

    private static System.Type ParseType(System.Type type, GH.ScriptParamAccess access)
    {
      // For example, with list access and `List<Curve>`, this returns `Curve`. With item access
      // the same `List<Curve>` is kept as is. Only the first generic argument is taken, so
      // `Dictionary<K,V>` yields `K`.
      if (access > GH.ScriptParamAccess.Item && type.IsGenericType)
      {
        var genericArgs = type.GetGenericArguments();
        if (   genericArgs is not null
            && genericArgs.Length >= 1)
          return genericArgs[0];
      }

      return type;
    }

    private static bool TryCreateParamFromType(
      System.Type type,
      int majorVersion, GH.ScriptParamKind kind, out IGH_Param param)
    {
      param = null;

      // Rhino 6 default to GHA and generic generic data parameters
      switch (majorVersion)
      {
        // Below version 7 no specific parameter is chosen, so callers end up with
        // `Param_GenericObject`.
        case < 7:
        {
          return false;
        }
      }

      // If it's an object, it's to risky to tell we can guess what is it, only generic in this case.
      if (type.IsAssignableFrom(typeof(object)))
        return false;

      //All version data types
      if (type.IsAssignableFrom(typeof(Arc)))
      {
        param = new Param_Arc();
        return true;
      }
      if (type.IsAssignableFrom(typeof(bool)))
      {
        param = new Param_Boolean();
        return true;
      }
      if (type.IsAssignableFrom(typeof(Box)))
      {
        param = new Param_Box();
        return true;
      }
      // Requesting `GeometryBase` itself skips the Brep and curve branches, because of this
      // exclusion, and reaches `Param_Geometry` below.
      if (type.IsAssignableFrom(typeof(Brep)) && !type.IsAssignableFrom(typeof(GeometryBase)))
      {
        param = new Param_Brep();
        return true;
      }
      if (type.IsAssignableFrom(typeof(Circle)))
      {
        param = new Param_Circle();
        return true;
      }
      if (type.IsAssignableFrom(typeof(Color)))
      {
        param = new Param_Colour();
        return true;
      }
      if (type.IsAssignableFrom(typeof(System.Numerics.Complex)))
      {
        param = new Param_Complex();
        return true;
      }
      // If the converter reports success, the chain stops with the parameter it produced.
      if (GH1.Converters.Point3dListConverter.TryCreateParamFromType(type, out param))
      {
        return true;
      }
      // A requested `Polyline` also maps to `Param_Curve`, because `Polyline` is tested alongside
      // `Curve`.
      if ((type.IsAssignableFrom(typeof(Curve)) ||
           type.IsAssignableFrom(typeof(Polyline))) &&
          !type.IsAssignableFrom(typeof(GeometryBase)))
      {
        param = new Param_Curve();
        return true;
      }
      if (type.IsAssignableFrom((typeof(GeometryBase))))
      {
        param = new Param_Geometry();
        return true;
      }
      if (type.IsAssignableFrom(typeof(Guid)))
      {
        param = new Param_Guid();
        return true;
      }
      if (type.IsAssignableFrom(typeof(Int32)))
      {
        param = new Param_Integer();
        return true;
      }
      if (type.IsAssignableFrom(typeof(Interval)))
      {
        param = new Param_Interval();
        return true;
      }
      if (type.IsAssignableFrom(typeof(Line)))
      {
        param = new Param_Line();
        return true;
      }
      if (type.IsAssignableFrom(typeof(Mesh)))
      {
        param = new Param_Mesh();
        return true;
      }
      if (type.IsAssignableFrom(typeof(Double)))
      {
        param = new Param_Number();
        return true;
      }
      if (type.IsAssignableFrom(typeof(Plane)))
      {
        param = new Param_Plane();
        return true;
      }
      if (type.IsAssignableFrom(typeof(Point3d)))
      {
        param = new Param_Point();
        return true;
      }
      if (type.IsAssignableFrom(typeof(Rectangle3d)))
      {
        param = new Param_Rectangle();
        return true;
      }
      if (type.IsAssignableFrom(typeof(String)))
      {
        // Strings are the only type in the chain whose parameter depends on the kind.
        if (kind == GH.ScriptParamKind.PathString)
          param = new Param_FilePath();
        else
          param = new Param_String();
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

      //New data types 8+
      if (majorVersion < 8)
      {
        return false;
      }
      if (s_dataToGHParam.TryGetValue(type, out var dataParamType))
      {
        param = (IGH_Param)Activator.CreateInstance(dataParamType);
        return true;
      }

      return false;
    }

    /// <summary>
    /// Finds the value type wrapped by a goo type by constructing one instance. It reads the
    /// non-public instance `ValueType` property if present, and otherwise uses the declared type of
    /// a non-public `m_value` field. Any exception, including one from a missing parameterless
    /// constructor, yields false.
    /// </summary>
    private static bool TryGetDataTypeFromGoo(System.Type gooType, out Type dataType)
    {
      dataType = null;

      if (   gooType is null
          || gooType.IsAbstract
          || gooType.IsInterface)
        return false;

      if (typeof(IGH_Goo).IsAssignableFrom(gooType))
      {
        try
        {
          var goo = (IGH_Goo) Activator.CreateInstance(gooType);
          var goo_valueType = gooType.GetProperty("ValueType", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
          if (goo_valueType is not null)
          {
            dataType = (System.Type)goo_valueType.GetValue(goo);
            return true;
          }

          var goo_value = gooType.GetField("m_value", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
          if (goo_value is not null)
          {
            dataType = goo_value.FieldType;
            return true;
          }
        }
        catch
        {
        }
      }

      return false;
    }

    /// <summary>
    /// The copy is wrapped so that errors are only logged. Callers ignore the returned flag.
    /// </summary>
    private static bool TrySetPersistentData(IGH_Param param, GH_Structure < IGH_Goo > data)
    {
      try
      {
        SetPersistentData(param, data);
        return true;
      }
      catch (Exception exception)
      {
        Rhino.Runtime.Code.RhinoCode.Logger.Error($"Error setting persistent data from to {param} | {exception}");
      }

      return false;
    }

    private static bool TrySetPersistentData(IGH_Param param, GH.ScriptParam fromParam)
    {
      try
      {
        // Only `GH_ScriptParam` sources carry a data tree. Any other script parameter returns
        // false without logging.
        switch (fromParam)
        {
          case GH1.Params.GH_ScriptParam fromGHParam:
            SetPersistentData(param, fromGHParam.PersistentData);
            return true;
        }
      }
      catch (Exception exception)
      {
        Rhino.Runtime.Code.RhinoCode.Logger.Error($"Error setting persistent data from {fromParam} to {param} | {exception}");
      }

      return false;
    }

    /// <summary>
    /// `param.Type` is known only at run time, so the typed `GH_Structure&lt;T&gt;` and its methods
    /// are reached through reflection. The source tree is rebuilt path by path, keeping the path
    /// structure.
    /// </summary>
    private static void SetPersistentData(IGH_Param param, GH_Structure<IGH_Goo> data)
    {
      // Code path:
      // IGH_Param.SetPersistenData();
      // GH_PersistentParam<T>.SetPersistenData(IEnumerable<T>);
      // GH_PersistentParam<T>.SetPersistenData(IGH_DataTree<T>);
      // GH_Structure<T>.Insert(T, int);
      // List<T>.Insert(int, T);
      // GH_CastsTo.CanConvertTo<T>(object);
      // GH_Convert.ToDestination<T>(object, T&, GH_Conversion);

      var genericType = typeof(GH_Structure<>).MakeGenericType(param.Type);

      var met_pd = param.GetType().GetMethod("SetPersistentData", new[] { genericType });
      // If the parameter has no `SetPersistentData` overload for this structure type, nothing is
      // copied and no error is raised.
      if (met_pd is not null)
      {
        var structure   = Activator.CreateInstance(genericType);
        var ensurePath  = genericType.GetMethod("EnsurePath", new[] { s_structPathType } );
        var metAppend = genericType.GetMethod("Append",   new[] { param.Type, s_structPathType });

        for (int p = 0; p < data.PathCount; p++)
        {
          var path = data.get_Path(p);
          // Every source path is created, even when none of its items survive the filter. Empty
          // branches are therefore kept.
          ensurePath.Invoke(structure, new object[] { path });
          foreach (var goo in data.get_DataList(path))
          {
            // Only add items which are exactly the type T
            if (param.Type.IsAssignableFrom(goo.GetType()))
              metAppend.Invoke(structure, new object[] { goo, path });
          }
        }

        // The filled structure replaces the parameter's persistent data in one call, after all
        // paths are built.
        met_pd.Invoke(param, new object[] { structure });
      }
    }
  }
}
