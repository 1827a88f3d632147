/*
 * Converters for plain .NET values and for the Python side of scripts. Most classes only pair a
 * Grasshopper hint and parameter type with a .NET type through BaseHintWrapper.
 * PythonDynamicConverter takes values of any type, unwraps them through GooConverter and turns
 * several RhinoCommon structs into curve or Brep objects. The Python float and string converters
 * also map Python type names to .NET type names. FilePathConverter turns text into a file path and
 * resolves relative paths against an optional base file URI.
 */
using System.Drawing;
using System.Numerics;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Parameters.Hints;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Registry;
using Rhino.Runtime.Code.Storage;
using DateTime = System.DateTime;
using Grasshopper.Rhinoceros.Annotations.Params;

namespace RhinoCodePlatform.Rhino3D.GH1.Converters;

public sealed class AnyDoubleConverter : BaseHintWrapper<GH_DoubleHint_CS, Param_Number, double>
{
  /// <summary>
  /// Same hint, parameter and value type as DoubleConverter further down, but with its own fixed
  /// Guid and label text.
  /// </summary>
  public AnyDoubleConverter() : base(nameof(System), new Guid("c8146f73-03aa-4d2d-9dca-9005c1120cc7"), "double (float in Python)", "system", null) {}
}

public sealed class AnyStringConverter : BaseHintWrapper<GH_StringHint_CS, Param_String, string>
{
  public AnyStringConverter() : base(nameof(System), new Guid("7aa87a2f-66ac-4925-9c2c-ef54317b8b12"), "string (str in Python)", "system", null) {}
}

public sealed class PythonDynamicConverter : ParamValueConverter
{
  public PythonDynamicConverter() : base(
    new ParamConverterIdentity(new Guid("1c282eeb-dd16-439f-94e4-7d92b542fe8b"),
      "ghdoc Object", "teltera.gh1.python"), ParamType.Any)
  {
    Category = "Python";
    Description = "rhinoscriptsyntax geometry";
  }

  public override bool Cast(ConvertDirection direction, object? data, out object? target)
  {
    // Null passes through in either direction before GooConverter is called.
    if (data is null)
    {
      target = data;
      return true;
    }
    // The checks below compare exact runtime types of the unwrapped value, so only these structs
    // are changed and every other value is returned as it is.
    data = GooConverter.Cast(direction, data);

    var dataType = data.GetType();
    target = data;
    // For example, a Line becomes a LineCurve and a Circle becomes an ArcCurve; Box and
    // BoundingBox always become a Brep.
    if (dataType == typeof(Line))
      target = new LineCurve((Line) target);
    else if (dataType == typeof(Arc))
      target = new ArcCurve((Arc) target);
    else if (dataType == typeof(Circle))
      target = new ArcCurve((Circle) target);
    else if (dataType == typeof(Ellipse))
      target = ConvertDirection.Incoming == direction ? target : ((Ellipse) target).ToNurbsCurve();
    else if (dataType == typeof(Box))
      target = Brep.CreateFromBox((Box) target);
    else if (dataType == typeof(BoundingBox))
      target = Brep.CreateFromBox((BoundingBox) target);
    else if (dataType == typeof(Rectangle3d))
      target = ConvertDirection.Incoming == direction ? target : ((Rectangle3d) target).ToNurbsCurve();
    else if (dataType == typeof(Polyline))
      target = new PolylineCurve((Polyline) target);
    // Every non-null value counts as converted, even if it came through unchanged.
    return true;
  }
}

public sealed class PythonFloatConverter : BaseHintWrapper<GH_DoubleHint_CS, Param_Number, double>
{
  public static bool TryConvertTypeName(string typeName, out string? dotnetTypeName)
  {
    dotnetTypeName = null;
    // The match is exact and case sensitive: "float" yields "Double", while "Float" fails.
    if (typeName == "float")
    {
      dotnetTypeName = typeof(double).Name;
      return true;
    }
    return false;
  }

  public PythonFloatConverter() : base("Python", new Guid("9d51e32e-c038-4352-9554-f4137ca91b9a"), "float", "python", null)
  {
    // TypeName is set to the Python name so that it shows "float" and not the .NET name.
    TypeName = "float";
  }
}

public sealed class PythonStringConverter : BaseHintWrapper<GH_StringHint_CS, Param_String, string>
{
  public static bool TryConvertTypeName(string typeName, out string? dotnetTypeName)
  {
    dotnetTypeName = null;
    // "str" maps to "String"; any other spelling returns false.
    if (typeName == "str")
    {
      dotnetTypeName = typeof(string).Name;
      return true;
    }
    return false;
  }

  public PythonStringConverter() : base("Python", new Guid("3aceb454-6dbd-4c5b-9b6b-e71f8c1cdf88"), "str", "python", null) {}
}

public sealed class BooleanConverter : BaseHintWrapper<GH_BooleanHint_CS, Param_Boolean, bool>
{
  public BooleanConverter() : base(nameof(System), default, null, "system", null) {}
}

public sealed class ColorConverter : BaseHintWrapper<GH_ColorHint, Param_Colour, Color>
{
  public ColorConverter() : base(nameof(System), default, null, "system", null) {}
}

public sealed class ComplexConverter : BaseHintWrapper<GH_ComplexHint, Param_Complex, Complex>
{
  public ComplexConverter() : base(nameof(System), default, null, "system", null) {}
}

public sealed class DateTimeConverter : BaseHintWrapper<GH_DateTimeHint, Param_DateTimeFormat, DateTime>
{
  public DateTimeConverter() : base(nameof(System), default, null, "system", null) {}
}

public sealed class DoubleConverter : BaseHintWrapper<GH_DoubleHint_CS, Param_Number, double>
{
  public DoubleConverter() : base(nameof(System), default, null, "system", null) {}
}

public sealed class FilePathConverter : BaseModelConverter<Param_FilePath>
{
  /// <summary>
  /// Null when the internal constructor is used, and then relative paths are returned as the given
  /// text.
  /// </summary>
  private readonly Uri? _baseUri;
  internal FilePathConverter() : base(Identity, typeof(string), nameof(System))
  {
    // Appends to the description the base already set.
    Description += ". Ensures paths are absolute based on document location";
  }
  
  public FilePathConverter(Uri baseUri) : this()
  {
    // Only an absolute file URI is kept as the base; other URIs make the constructor throw.
    if (!baseUri.IsFile)
    {
      throw new Rhino.Runtime.Code.Storage.InvalidFileUriException(baseUri);
    }
    if (!baseUri.IsAbsoluteUri)
    {
      throw new Rhino.Runtime.Code.Storage.InvalidAbsoluteUriException(baseUri);
    }
    _baseUri = baseUri;
  }

  /// <summary>
  /// Shared by both constructors through the internal one.
  /// </summary>
  public static ParamConverterIdentity Identity { get; } = new(
    new Guid("D969C421-CD3C-43F3-AEF0-ABAD97D6526A"),
    "File Path", "teltera.gh1.rhino");

  public override bool Cast(ConvertDirection direction, object? data, out object? target)
  {
    target = null;
    if (data is null)
    {
      target = data;
      return true;
    }
    // Both steps must succeed, turning the value into text and the text into a URI; otherwise Cast
    // returns false.
    if (GH_Convert.ToString(data, out string? stringData, GH_Conversion.Both) &&
      Rhino.Runtime.Code.Storage.StorageExtensions.ToUri(stringData) is {} uri)
    {
      target = stringData;
      if (uri.IsAbsoluteUri)
      {
        target = uri.ToPath();
      }
      else if (_baseUri is not null)
      {
        target = new Uri(_baseUri, uri).ToPath();
      }
      return true;
    }
    return false;
  }
}

public sealed class IntConverter : BaseHintWrapper<GH_IntegerHint_CS, Param_Integer, int>
{
  public IntConverter() : base(nameof(System), default, null, "system", null) {}
}

/// <summary>
/// Shares hint, parameter and value type with AnyStringConverter and PythonStringConverter; the
/// three differ only in the arguments passed to the base.
/// </summary>
public sealed class StringConverter : BaseHintWrapper<GH_StringHint_CS, Param_String, string>
{
  public StringConverter() : base(nameof(System), default, null, "system", null) {}
}
