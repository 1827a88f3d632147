/*
 * Builds a diagnostic from a regex match over compiler output text, reading the named groups for
 * code, message, kind, path, line and column.
 */
using System;
using System.Text.RegularExpressions;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Text;

namespace Rhino.Runtime.Code.Languages.Roslyn.Diagnostics
{
  internal class CompilerError : Diagnostic
  {
    public CompilerError(Uri uri, Match m)
      : base(String.Empty, DiagnosticSeverity.Error, String.Empty, null, null)
    {
      Id = m.Groups["code"].Value;
      Message = m.Groups["message"].Value;

      // Any kind other than error, warning or info keeps the Error severity set by the base
      // constructor.
      switch (m.Groups["kind"].Value)
      {
        case "error": Severity = DiagnosticSeverity.Error; break;
        case "warning": Severity = DiagnosticSeverity.Warning; break;
        case "info": Severity = DiagnosticSeverity.Information; break;
      }

      string path = m.Groups["path"].Value;
      if (!string.IsNullOrEmpty(path)) uri = new Uri(path, UriKind.RelativeOrAbsolute);

      int line, col;

      // If the line or column fails to parse, the reference falls back to the start of the text at
      // the chosen uri.
      try
      {
        line = int.Parse(m.Groups["line"].Value);
        col = int.Parse(m.Groups["column"].Value);

        Reference = new CodeReference(uri, line, col);
      }
      catch
      {
        Reference = new CodeReference(uri, TextPosition.Start);
      }
    }
  }
}
