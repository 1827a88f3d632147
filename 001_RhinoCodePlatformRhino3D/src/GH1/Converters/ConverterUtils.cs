using System.Reflection;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

using GH_IO.Serialization;

using Rhino.Geometry;
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Display;
using Rhino.Runtime.Code.Execution;

using System.Collections;

namespace RhinoCodePlatform.Rhino3D.GH1.Converters;

internal static class ConverterUtils
{
  /// <summary>
  /// Returns the display image for a grasshopper parameter
  /// with a required R = 24 and a opetional R = 16 images.
  /// </summary>
  public static ImageSet GetParamImage(IGH_Param param, string? icon)
  {
    // The named resource icon wins; the 24 pixel param icon is the fallback when it is missing or
    // fails to load.
    var iconImg = new Image<System.Drawing.Bitmap>(
      GetIcon(icon) ?? param.Icon_24x24);
    return new ImageSet(iconImg, iconImg);
  }

  /// <inheritdoc cref="GetParamImage(IGH_Param, string)"/>
  public static ImageSet GetParamImage(IGH_Param param)
  {
    var image = new Image<System.Drawing.Bitmap>(param.Icon_24x24);
    return new ImageSet(image, image);
  }

  /// <summary>
  /// Returns a human readable description set to a param.
  /// </summary>
  public static string GetParamDescription(IGH_Param param)
  {
    var description = param.Description;
    if (string.IsNullOrWhiteSpace(description))
      return string.Empty;

    const string ITEM_DESC = "Contains a collection";
    const string LIST_DESC = "Converts to collection";

    // Rewords the param text, e.g. "Contains a collection of curves" becomes "Converts to
    // collection of curves".
    return description.Replace(ITEM_DESC, LIST_DESC);
  }

  private static readonly Assembly _assembly = typeof(ConverterUtils).Assembly;

  /// <summary>
  /// Gets an image from std lib assembly resx.
  /// </summary>
  /// <param name="name">The resource name.</param>
  /// <returns>The Bitmap of the image.</returns>
  public static System.Drawing.Bitmap? GetIcon(string? name)
  {
    if (string.IsNullOrEmpty(name))
      return null;

    // Resources are looked up as assembly name, then ".Icons.", then the name with ".png".
    string assemblyName = _assembly.GetName().Name!;

    try
    {
      using var str = _assembly.GetManifestResourceStream(
        $"{assemblyName}.Icons.{name}.png");
      return new System.Drawing.Bitmap(System.Drawing.Image.FromStream(str!));
    }
    catch (Exception ex)
    {
      // A missing resource makes the stream null and lands here, so the caller gets null and falls
      // back.
      RhinoCode.Logger.Error($"Error reading resource \"{name}\" from assembly {assemblyName} | {ex}");
      return null;
    }
  }

  private const string IPY_TUPLE = "IronPython.Runtime.PythonTuple";
  
  public static ExpandKind GetExpandKind(object? data, int depth)
  {
    // IronPython tuples are matched by type name, so no IronPython reference is needed.
    if (data is not null && data.GetType().FullName!.Contains(IPY_TUPLE))
    {
      // Only a top-level tuple expands into items; nested tuples stay whole values.
      if (depth == 0)
        return ExpandKind.Enumerable;
      
      return ExpandKind.Item;
    }
    
    return GetExpandKind(data);
  }
  
  public static ExpandKind GetExpandKind(object? data)
  {
    if (data is not null && data.GetType().FullName!.Contains(IPY_TUPLE))
    {
      return ExpandKind.Item;
    }

    if (data is string) return ExpandKind.Item;

    // These geometry types are enumerable but must be kept as single items, not expanded.
    if (data is Polyline or PointCloud or ParticleSystem)
      return ExpandKind.Item;

    // Order matters: trees and dictionaries are enumerable, so they must be tested before the
    // general enumerable case.
    if (data is IGH_Structure)
      return ExpandKind.GH_Struct;

    if (data is IGH_DataTree)
      return ExpandKind.GH_DataTree;

    if (data is IDictionary)
      return ExpandKind.Dictionary;

    if (data is IEnumerable)
      return ExpandKind.Enumerable;

    return ExpandKind.Item;
  }

  /// <summary>
  /// Converts data with the given Rhino list converter,
  /// when there is one and it can cast the data.
  /// </summary>
  public static bool TryConvertRhinoList(
    IRhinoListConverter? converter,
    ConvertDirection direction,
    object? data,
    out object? converted)
  {
    converted = null;
    if (converter is not null &&
        converter.CanCast(data) &&
        converter.Cast(direction, data, out converted))
      return true;
    
    return false;
  }
}
