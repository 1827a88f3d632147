// Stands in for the node editor's Grasshopper.Kernel.GH_Convert: hashes, variable names and values to goo.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel
{
  public static class GH_Convert
  {
    /// <summary>The SHA-1 hash of the whole stream, cut to a Guid.</summary>
    public static Guid ToSHA_Hash(Stream stream)
    {
      stream.Position = 0;
      using (var sha = SHA1.Create())
      {
        var hash = sha.ComputeHash(stream);
        var bytes = new byte[16];
        Array.Copy(hash, bytes, 16);
        return new Guid(bytes);
      }
    }

    /// <summary>A valid identifier from a name: letters, digits and underscores, not starting with a digit.</summary>
    public static string ToVariableName(string name)
    {
      if (string.IsNullOrEmpty(name))
        return "_";
      var sb = new StringBuilder();
      foreach (char c in name)
        sb.Append(char.IsLetterOrDigit(c) || c == '_' ? c : '_');
      if (char.IsDigit(sb[0]))
        sb.Insert(0, '_');
      return sb.ToString();
    }

    /// <summary>Text from a value: primary takes text and text goo only, secondary also anything else by its invariant text.</summary>
    public static bool ToString(object data, out string destination, GH_Conversion conversion)
    {
      if (data is IGH_Goo goo)
        data = goo.ScriptVariable();
      destination = data as string;
      if (destination is null && data != null && conversion != GH_Conversion.Primary)
        destination = Convert.ToString(data, System.Globalization.CultureInfo.InvariantCulture);
      return destination != null;
    }

    /// <summary>The smallest whole rectangle that holds the rectangle.</summary>
    public static System.Drawing.Rectangle ToRectangle(System.Drawing.RectangleF rectangle) => System.Drawing.Rectangle.Round(rectangle);

    public static IGH_Goo ToGoo(object data)
    {
      switch (data)
      {
        case null: return null;
        case IGH_Goo goo: return goo;
        case string s: return new GH_String(s);
        case bool b: return new GH_Boolean(b);
        case int i: return new GH_Integer(i);
        case double d: return new GH_Number(d);
        default: return new GH_ObjectWrapper(data);
      }
    }
  }
}
