/*
 * Reads resources embedded in this assembly under the Languages.Resources prefix: script text by
 * name, and PNG icons from its Icons subfolder. GetIcon returns null for a null or empty name and
 * on any read error, which it logs. GetEmbeddedSource catches nothing, so its failures reach the
 * caller.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;

using Rhino.Runtime.Code;

namespace RhinoCodePlatform.Rhino3D.Languages
{
  internal static class ResourceSupport
  {
    static readonly Assembly s_assembly = typeof(RuntimeSupport).Assembly;

    public static string GetEmbeddedSource(string name)
    {
      // For example, the name "scriptcontext.py" gives "<assembly
      // name>.Languages.Resources.scriptcontext.py".
      string ns = $"{s_assembly.GetName().Name}.Languages.Resources.{name}";
      using (var stream = s_assembly.GetManifestResourceStream(ns))
      using (var reader = new StreamReader(stream))
      {
        return reader.ReadToEnd();
      }
    }

    public static Bitmap GetIcon(string name)
    {
      if (string.IsNullOrEmpty(name))
        return null;

      string asmName = s_assembly.GetName().Name;

      try
      {
        string ns = $"{asmName}.Languages.Resources.Icons.{name}.png";
        using (var stream = s_assembly.GetManifestResourceStream(ns))
        {
          var bitmap = Bitmap.FromStream(stream);
          // The image is copied into a new Bitmap before the stream is disposed, because a GDI+
          // image loaded from a stream needs that stream kept open.
          return new Bitmap(bitmap);
        }
      }
      catch (Exception e)
      {
        RhinoCode.Logger.Error($"Error reading resource \"{name}\" from assembly {asmName} | {e}");
        return null;
      }
    }
  }
}
