// Stands in for Mono's VB compiler vbnc: reads its command line (/target, /out, /r, /warnaserror, source files), compiles with Roslyn's VB compiler and prints each diagnostic as "file(line,column) : Error|Warning BCnnnn: message"; exits 1 on errors.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic;

namespace Vbnc
{
  public static class Program
  {
    public static int Main(string[] args)
    {
      var kind = OutputKind.ConsoleApplication;
      string output = null;
      bool warningsAsErrors = false;
      var frameworkFolder = Path.GetDirectoryName(typeof(object).Assembly.Location);
      var references = new List<string> { typeof(object).Assembly.Location, Path.Combine(frameworkFolder, "System.dll"), Path.Combine(frameworkFolder, "System.Core.dll") };
      var sources = new List<string>();
      foreach (var arg in args)
      {
        // In this stub, any /target value other than exactly "library" builds a console
        // application. The VB compiler's /target also accepts winexe and module.
        if (arg.StartsWith("/target:", StringComparison.OrdinalIgnoreCase))
          kind = arg.Substring(8) == "library" ? OutputKind.DynamicallyLinkedLibrary : OutputKind.ConsoleApplication;
        else if (arg.StartsWith("/out:", StringComparison.OrdinalIgnoreCase))
          output = arg.Substring(5).Trim('"');
        else if (arg.StartsWith("/r:", StringComparison.OrdinalIgnoreCase))
        {
          var reference = arg.Substring(3).Trim('"');
          references.Add(Path.IsPathRooted(reference) ? reference : Path.Combine(frameworkFolder, reference));
        }
        else if (arg.Equals("/warnaserror", StringComparison.OrdinalIgnoreCase))
          warningsAsErrors = true;
        else if (!arg.StartsWith("/") || File.Exists(arg))
          sources.Add(arg);
      }
      if (sources.Count == 0)
      {
        Console.WriteLine(": Error BC2008: no input sources specified");
        return 1;
      }
      output = output ?? Path.ChangeExtension(sources[0], kind == OutputKind.DynamicallyLinkedLibrary ? ".dll" : ".exe");

      var trees = sources.Select(s => VisualBasicSyntaxTree.ParseText(File.ReadAllText(s), path: s));
      var options = new VisualBasicCompilationOptions(kind, generalDiagnosticOption: warningsAsErrors ? ReportDiagnostic.Error : ReportDiagnostic.Default);
      var compilation = VisualBasicCompilation.Create(Path.GetFileNameWithoutExtension(output), trees,
        references.Distinct(StringComparer.OrdinalIgnoreCase).Select(r => MetadataReference.CreateFromFile(r)), options);

      Microsoft.CodeAnalysis.Emit.EmitResult result;
      using (var stream = new MemoryStream())
      {
        result = compilation.Emit(stream);
        if (result.Success)
          File.WriteAllBytes(output, stream.ToArray());
      }
      foreach (var diagnostic in result.Diagnostics.Where(d => d.Severity >= DiagnosticSeverity.Warning))
      {
        var span = diagnostic.Location.GetLineSpan();
        var place = diagnostic.Location.IsInSource ? $"{span.Path}({span.StartLinePosition.Line + 1},{span.StartLinePosition.Character + 1}) " : "";
        var level = diagnostic.Severity == DiagnosticSeverity.Error ? "Error" : "Warning";
        Console.WriteLine($"{place}: {level} {diagnostic.Id}: {diagnostic.GetMessage()}");
      }
      return result.Success ? 0 : 1;
    }
  }
}
