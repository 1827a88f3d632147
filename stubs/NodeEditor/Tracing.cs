// Stands in for the node editor's Grasshopper.Tracing, StringType and Global_Proc helpers.
using System;
using System.Diagnostics;
using System.Drawing;
using System.Text;
using System.Text.RegularExpressions;

namespace Grasshopper
{
  public static class Tracing
  {
    public static void Assert(Guid id, string message) => Trace.WriteLine($"{id:B}: {message}");

    public static void Assert(Guid id, string message, Exception exception) => Trace.WriteLine($"{id:B}: {message} ({exception.Message})");
  }

  public static class StringType
  {
    /// <summary>Case-sensitive pattern match: * any text, ? one character, # one digit, [abc] one of a set.</summary>
    public static bool StrLikeBinary(string source, string pattern)
    {
      var regex = new StringBuilder("^");
      for (int i = 0; i < pattern.Length; i++)
      {
        char c = pattern[i];
        if (c == '*') regex.Append(".*");
        else if (c == '?') regex.Append('.');
        else if (c == '#') regex.Append("[0-9]");
        else if (c == '[')
        {
          int end = pattern.IndexOf(']', i);
          var set = pattern.Substring(i + 1, end - i - 1);
          regex.Append('[').Append(set.StartsWith("!") ? "^" + Regex.Escape(set.Substring(1)) : Regex.Escape(set)).Append(']');
          i = end;
        }
        else regex.Append(Regex.Escape(c.ToString()));
      }
      return Regex.IsMatch(source ?? string.Empty, regex.Append('$').ToString(), RegexOptions.Singleline);
    }
  }

  public static class Global_Proc
  {
    /// <summary>A size in pixels at 96 dpi, scaled to the screen's dpi.</summary>
    public static int UiAdjust(int value)
    {
      using (var bitmap = new Bitmap(1, 1))
      using (var graphics = Graphics.FromImage(bitmap))
        return (int)Math.Round(value * graphics.DpiX / 96.0);
    }
  }
}
