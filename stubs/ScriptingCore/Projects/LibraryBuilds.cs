// Stands in for the scripting runtime's project library builds: a C# library compiled to an assembly in the build folder, and a library's sources packed in a zip for hosts that load sources.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Execution.Roslyn;
using Rhino.Runtime.Code.Languages;

namespace Rhino.Runtime.Code.Projects
{
  public static class LibraryBuilds
  {
    /// <summary>Compiles a C# library to "name.dll" in the options' build folder; other languages are not built.</summary>
    public static bool TryBuild(this ILanguageLibrary library, LibraryBuildOptions options, out CompileReference reference, out Diagnosis diagnosis)
    {
      reference = null;
      if (!LanguageSpec.CSharp.Matches(library.LanguageSpec))
      {
        diagnosis = new Diagnosis(new Diagnostic(DiagnosticSeverity.Error, $"Library {library.Name} of {library.LanguageSpec} can not be built"));
        return false;
      }

      var request = new CSharpCompileRequest(options, Microsoft.CodeAnalysis.CSharp.LanguageVersion.Latest, library.Name,
        library.GetSources(options), library.GetReferences(options), null, true, false);
      if (!CSharpCompiler.TryCompile(request, out var assembly, out diagnosis))
        return false;

      var path = Path.Combine(options.BuildPath, library.Name + ".dll");
      File.WriteAllBytes(path, assembly.ToArray());
      reference = CompileReference.FromPath(path);
      return true;
    }

    /// <summary>Packs the library's codes (by their titles) into "name.zip" in the folder.</summary>
    public static bool TryArchive(this ILanguageLibrary library, string folder, out ProjectResource archived)
    {
      archived = null;
      var codes = library.GetCodes().ToArray();
      if (codes.Length == 0)
        return false;

      var path = Path.Combine(folder, library.Name + ".zip");
      using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
        foreach (var code in codes)
          using (var writer = new StreamWriter(zip.CreateEntry(code.Title).Open()))
            writer.Write(code.Text.ToString());

      archived = new ProjectResource(new Uri(path));
      return true;
    }
  }
}
