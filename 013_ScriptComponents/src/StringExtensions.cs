/*
 * Splits a string into lines on CRLF only and keeps empty pieces; for example, "a\r\nb\r\n" gives
 * "a", "b" and "".
 */
using System.Collections.Generic;

namespace ScriptComponents
{
  internal static class StringExtensions
  {
    /// <summary>
    /// Split a string into multiple lines.
    /// </summary>
    internal static IList<string> SplitWithCRLF(this string s)
    {
      List<string> rc = new List<string>();
      int i = s.IndexOf("\r\n");
      string val = s;
      while (i != -1)
      {
        string line = val.Substring(0, i);
        rc.Add(line);
        val = val.Substring(i + 2);
        i = val.IndexOf("\r\n");
      }

      // The text after the last CRLF is always added, so input without CRLF returns one element.
      rc.Add(val);
      return rc;
    }
  }
}
