/*
 * Compiles Roslyn code into an assembly using references gathered from several sources: the
 * assembly holding the base code type, resolved packages, the code's own references, the language
 * runtime and built libraries. After a successful compile, each assembly reference is loaded and
 * any load failures are reported. After a failed compile, the compiler diagnostics are returned
 * with a few ids filtered out.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Languages.Roslyn.Diagnostics;

namespace Rhino.Runtime.Code.Languages.Roslyn.Core
{
  internal static partial class RoslynCompiler<TCode, TLangVersion>
    where TCode : RoslynCode<TLangVersion>
  {
    /// <summary>
    /// Diagnostic ids that are left out of a failed compile's report.
    /// </summary>
    static readonly string[] s_skippedMessages = new[]
    {
      "CS1633",
      "CS7011",
      "CS8805",
    };

    static CompileSource CreateCompileSource(TCode code, CompileContext context = null)
    {
      string source = code.Text;

      // The transformed text is used only when a context is given and the transform reports
      // success; otherwise the raw text is compiled.
      if (context != null && code.Text.Transform(context, out string transformed))
        source = transformed;

      return new CompileSource(source, code.Uri.ToString());
    }

    public static bool TryCompile(TCode code, CompileContext context, out Assembly assembly, out DiagnosticSet diagnostics)
    {
      assembly = null;

      List<Diagnostic> diags = new List<Diagnostic>();

      List<CompileReference> references = new List<CompileReference> { CompileReference.FromAssembly(typeof(RoslynCode<>).Assembly) };

      if (code.QueryPackageSpecs().TryResolveReferences(code, out var packRefs, out _))
        references.AddRange(packRefs);
      else
      {
        // If package resolution fails, this returns false with an empty diagnostic set, before any
        // compile is tried.
        diagnostics = new DiagnosticSet(diags);
        return false;
      }

      references.AddRange(code.References);

      if (code.Language.Runtime.References.Any())
        foreach (var reference in code.Language.Runtime.References)
          references.Add(reference.Path);

      foreach (var reference in code.Libraries?.Build(context) ?? Enumerable.Empty<CompileReference>())
        references.Add(reference);

      if (TryCompile(code, context, references, out assembly, out DiagnosticSet diags1))
      {
        // A successful compile still returns true when some assembly references fail to load;
        // those failures only become diagnostics.
        foreach (var reference in references.Where(r => r.IsAssembly))
        {
          if (!reference.TryLoad())
            diags.Add(new AssemblyReferenceLoadError(code.Uri, reference.Path));
        }

        diagnostics = new DiagnosticSet(diags);
        return true;
      }

      foreach (var d in diags1)
      {
        if (s_skippedMessages.Contains(d.Id)) continue;

        diags.Add(d);
      }

      diagnostics = new DiagnosticSet(diags);
      return false;
    }
  }
}
