/*
 * Loads PNG icons embedded as resources in this assembly or another assembly, and converts Eto
 * images into System.Drawing bitmaps for use in Grasshopper. Failures while reading a resource are
 * logged and turn into null results. The editor language icon is taken from the active code editor
 * theme and passed through the same Eto conversion.
 */
using System;
using System.Drawing;
using System.Reflection;

using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Languages;

using RhinoCodeEditor;
using RhinoCodeEditor.Themes;

using SDImage = System.Drawing.Image;
using EtoImage = Eto.Drawing.Image;
using EtoBitmap = Eto.Drawing.Bitmap;
using Icon = Eto.Drawing.Icon;

namespace RhinoCodePluginGH.Extensions
{
  public static class AssemblyResources
  {
    public static Assembly Assembly { get; } = Assembly.GetExecutingAssembly();
    public static Assembly EditorAssembly { get; } = typeof(CodeEditor).Assembly;

    static SDImage GetIcon(Assembly assembly, string name)
    {
      // The resource name is built as "<assembly name>.Icons.<name>.png". For example, the name
      // "Item_Checked" in the RhinoCodePluginGH assembly resolves to
      // "RhinoCodePluginGH.Icons.Item_Checked.png".
      string assemblyName = assembly.GetName().Name;
      try
      {
        using var stream = assembly.GetManifestResourceStream($"{assemblyName}.Icons.{name}.png");
        using var image = SDImage.FromStream(stream);
        // The image is copied into a new Bitmap before the stream and the decoded image are
        // disposed, so the returned image does not depend on either of them.
        return new Bitmap(image);
      }
      catch (Exception err)
      {
        RhinoCode.Logger.Error($"Error reading resource \"{name}\" from assembly {assemblyName} | {err}");
        return null;
      }
    }

    public static Bitmap GetBitmap(Assembly assembly, string name)
    {
      var icon = GetIcon(assembly, name);
      return icon is not null ? new Bitmap(icon) : null;
    }

    public static SDImage GetIcon(string name)
    {
      return GetIcon(Assembly, name);
    }

    public static Bitmap GetBitmap(string name)
    {
      return new Bitmap(GetIcon(name));
    }

    public static SDImage GetCheckItemIcon(bool marked)
    {
      return GetIcon(marked ? "Item_Checked" : "Item_Unchecked");
    }

    public static Bitmap ToSD(this EtoImage image)
    {
      if (image is null)
        return null;

      // An Eto Icon is reduced to its frame at scale 1. If there is no such frame, image becomes
      // null and the method falls through to the null return below.
      if (image is Icon icon)
        image = icon.GetFrame(1f)?.Bitmap;
      Bitmap bmp;
      if (image is EtoBitmap bitmap)
      {
        using var stream = new System.IO.MemoryStream();
        // The bitmap is round-tripped through PNG in memory, and the stream is rewound to position
        // 0 so the System.Drawing Bitmap reads it from the start.
        bitmap.Save(stream, Eto.Drawing.ImageFormat.Png);
        stream.Position = 0;
        bmp = new Bitmap(stream);
      }
      else
        return null;
      return bmp;
    }

    public static SDImage GetEditorLanguageIcon(LanguageSpec languageSpec)
    {
      // Only the dark, small variant of the language icon is asked for. A language the theme has
      // no icon for gives null.
      if (CodeEditor.ActiveTheme.TryGetIcon(languageSpec, out var icon, IconStyle.Dark, IconSize.Small))
        return icon.ToSD();
      return null;
    }
  }
}
