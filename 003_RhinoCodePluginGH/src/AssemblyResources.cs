using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Languages;

using RhinoCodeEditor;
using RhinoCodeEditor.Themes;
using RhinoCodeEditor.Themes.Defaults;
using RhinoCodeEditor.Extensions;

using EtoDrawing = Eto.Drawing;

namespace RhinoCodePluginGH
{
  /// <summary>
  /// Central icon loading with a cache that lives for the whole process and is never cleared.
  /// </summary>
  public static class AssemblyResources
  {
    // Local class to store image in a dictionary
    private sealed class ImageInfo : Tuple<string, IconSize>
    {
      public ImageInfo(string name, IconSize size) : base(name, size) { }
    }

    private static readonly Dictionary<ImageInfo, Image> s_imageCache
      = new Dictionary<ImageInfo, Image>();

    /// <summary>
    /// Centralized assembly: RhinoCodePluginGH assembly.
    /// </summary>
    public static Assembly        Assembly { get; }
      = Assembly.GetExecutingAssembly();

    /// <summary>
    /// Centralized assembly: RhinoCodeEditor assembly.
    /// </summary>
    public static Assembly        EditorAssembly { get; }
      = typeof(CodeEditor).Assembly;

    /// <summary>
    /// Always caches under IconSize.Small, so a name shared with GetBitmap uses the same cache
    /// slot.
    /// </summary>
    private static Image GetImage(Assembly assembly, string name)
    {
      var info = new ImageInfo(name, IconSize.Small);

      if (s_imageCache.ContainsKey(info))
        return s_imageCache[info];

      var assemblyName = assembly.GetName().Name;

      try
      {
        // Icons must be embedded as "<AssemblyName>.Icons.<name>.png", e.g.
        // "RhinoCodePluginGH.Icons.Modifier_Synchronize.png".
        string file = $"{assemblyName}.Icons.{name}.png";

        using (var stream = assembly.GetManifestResourceStream(file))
        using (var source = Image.FromStream(stream))
        {
          Image image = new Bitmap(source);
          s_imageCache[info] = image;
          return image;
        }
      }
      catch (Exception err)
      {
        // A missing resource yields a null stream, so FromStream throws; that error is logged and
        // null is returned, and nothing is cached, so the next call tries again.
        RhinoCode.Logger.Error($"Error reading resource \"{name}\" from assembly {assemblyName} | {err}");
        return null;
      }
    }

    public static Image GetImage(string name)
      => GetImage(Assembly, name);

    /// <summary>
    /// Get a GDI+ (System.Drawing) bitmap for an icon contained within given Assembly.
    /// </summary>
    /// <param name="assembly">Assembly containing the icons.</param>
    /// <param name="name">Name of icon.</param>
    /// <returns>Associated bitmap or null.</returns>
    public static Bitmap GetBitmap(Assembly assembly, string name)
    {
      var info = new ImageInfo(name, IconSize.Small);

      // Returns null when the cached entry is not a Bitmap.
      if (s_imageCache.ContainsKey(info))
        return s_imageCache[info] as Bitmap;

      var image = GetImage(assembly, name);
      if (image is not null)
      {
        // Copies the image into a Bitmap and replaces the cached Image under the same key, so
        // later calls get the Bitmap.
        var bitmap = new Bitmap(image);
        s_imageCache[info] = bitmap;
        return bitmap;
      }
      return null;
    }

    public static Bitmap GetBitmap(string name)
      => GetBitmap(Assembly, name);

    /// <summary>
    /// Get a GDI+ (System.Drawing) bitmap for an icon associated to code editor theme.
    /// </summary>
    /// <param name="languageSpec">Language spec to find icon of.</param>
    /// <param name="iconSize">Requested size of icon.</param>
    /// <returns>Associated icon or null.</returns>
    public static Bitmap GetEditorLanguageBitmap(LanguageSpec languageSpec,
                                                 IconSize iconSize = IconSize.Medium)
    {
      // Small icons for the three known languages come from this assembly's own resources, not
      // from the editor theme.
      if (iconSize is IconSize.Small)
      {
        if (LanguageSpec.CSharp.Matches(languageSpec))
          return GetBitmap("CSharpComponent");
        if (LanguageSpec.Python3.Matches(languageSpec))
          return GetBitmap("PythonComponent");
        if (LanguageSpec.Python2.Matches(languageSpec))
          return GetBitmap("IronPythonComponent");
      }

      // Theme icons are cached by language spec text and size; a later theme change does not
      // refresh them.
      var info = new ImageInfo(languageSpec.ToString(), iconSize);
      if (s_imageCache.ContainsKey(info))
        return s_imageCache[info] as Bitmap;

      if (CodeEditor.ActiveTheme.TryGetIcon(languageSpec, out var drawingIcon, size: iconSize))
      {
        var bitmap = drawingIcon.ToSD();
        s_imageCache[info] = bitmap;
        return bitmap;
      }

      return null;
    }
  }
}
