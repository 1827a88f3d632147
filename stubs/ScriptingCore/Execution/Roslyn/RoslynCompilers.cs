// Stands in for the scripting runtime's Roslyn compile layer: a compile request handed to Roslyn, its image and its diagnostics.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.VisualBasic;
using Rhino.Runtime.Code.Diagnostics;
using CS = Microsoft.CodeAnalysis.CSharp;
using VB = Microsoft.CodeAnalysis.VisualBasic;

namespace Rhino.Runtime.Code.Execution.Roslyn
{
  public abstract class CompileRequest
  {
    public BuildOptions Options { get; }
    public string AssemblyName { get; }
    public IEnumerable<CompileSource> Sources { get; }
    public IEnumerable<CompileReference> References { get; }
    public IEnumerable<ResourceDescription> Resources { get; }
    public bool Optimize { get; }

    protected CompileRequest(BuildOptions options, string assemblyName, IEnumerable<CompileSource> sources, IEnumerable<CompileReference> references, IEnumerable<ResourceDescription> resources, bool optimize)
    {
      Options = options;
      AssemblyName = assemblyName;
      Sources = sources;
      References = references;
      Resources = resources;
      Optimize = optimize;
    }

    /// <summary>The pre-processor symbols: the build's compile guards.</summary>
    public IEnumerable<string> Defines => Options.CompileGuards.Where(g => g.IsDefined).Select(g => g.Identifier);

    internal IEnumerable<MetadataReference> GetMetadataReferences() =>
      References.Where(r => r.PathExists).Distinct().Select(r => (MetadataReference)MetadataReference.CreateFromFile(r.Path));

    /// <summary>Emits the compilation; the image when it succeeds, the diagnostics either way.</summary>
    internal static bool TryEmit(Compilation compilation, IEnumerable<ResourceDescription> resources, out MemoryStream assembly, out Diagnosis diagnosis)
    {
      var image = new MemoryStream();
      var result = compilation.Emit(image, manifestResources: resources);
      diagnosis = new Diagnosis(result.Diagnostics.Where(d => d.Severity > Microsoft.CodeAnalysis.DiagnosticSeverity.Hidden).Select(ToDiagnostic));
      assembly = result.Success ? image : null;
      return result.Success;
    }

    static Diagnostics.Diagnostic ToDiagnostic(Microsoft.CodeAnalysis.Diagnostic diagnostic)
    {
      var severity = diagnostic.Severity switch
      {
        Microsoft.CodeAnalysis.DiagnosticSeverity.Error => Diagnostics.DiagnosticSeverity.Error,
        Microsoft.CodeAnalysis.DiagnosticSeverity.Warning => Diagnostics.DiagnosticSeverity.Warning,
        _ => Diagnostics.DiagnosticSeverity.Information,
      };
      CodeReference reference = null;
      if (diagnostic.Location.IsInSource)
      {
        var span = diagnostic.Location.GetLineSpan();
        var uri = Uri.TryCreate(span.Path ?? string.Empty, UriKind.RelativeOrAbsolute, out var u) ? u : null;
        reference = new CodeReference(uri, span.StartLinePosition.Line + 1, span.StartLinePosition.Character + 1);
      }
      return new Diagnostics.Diagnostic(diagnostic.Id, severity, diagnostic.GetMessage(), reference, diagnostic.ToString());
    }
  }

  public sealed partial class CSharpCompileRequest : CompileRequest
  {
    public CS.LanguageVersion LanguageVersion { get; }
    public bool AllowUnsafe { get; }

    public CSharpCompileRequest(BuildOptions options, CS.LanguageVersion languageVersion, string assemblyName, IEnumerable<CompileSource> sources, IEnumerable<CompileReference> references, IEnumerable<ResourceDescription> resources, bool optimize, bool allowUnsafe)
      : base(options, assemblyName, sources, references, resources, optimize)
    {
      LanguageVersion = languageVersion;
      AllowUnsafe = allowUnsafe;
    }
  }

  public sealed class VBCompileRequest : CompileRequest
  {
    public VB.LanguageVersion LanguageVersion { get; }

    public VBCompileRequest(BuildOptions options, VB.LanguageVersion languageVersion, string assemblyName, IEnumerable<CompileSource> sources, IEnumerable<CompileReference> references, IEnumerable<ResourceDescription> resources, bool optimize)
      : base(options, assemblyName, sources, references, resources, optimize)
    {
      LanguageVersion = languageVersion;
    }
  }

  /// <summary>The assembly attributes of a code's assembly: its title, version and the code it was built from.</summary>
  public sealed class CodeAssemblyInfo
  {
    readonly string m_text;

    internal CodeAssemblyInfo(string text) { m_text = text; }

    public CompileSource GetCompileSource() => new CompileSource(m_text, "AssemblyInfo.cs");
  }

  public static partial class CSharpCompiler
  {
    public static CodeAssemblyInfo CreateCodeAssemblyInfo(Guid id, string assemblyFileName, Version version, Guid sourceId)
    {
      return new CodeAssemblyInfo(
        $"[assembly: System.Reflection.AssemblyTitle(@\"{assemblyFileName}\")]\n" +
        $"[assembly: System.Reflection.AssemblyVersion(\"{version}\")]\n" +
        $"[assembly: Rhino.Runtime.Code.Execution.SourceIdentity(\"{sourceId}\")]\n");
    }

    public static bool TryCompile(CSharpCompileRequest request, out MemoryStream assembly, out Diagnosis diagnosis)
    {
      var parse = CSharpParseOptions.Default.WithLanguageVersion(request.LanguageVersion).WithPreprocessorSymbols(request.Defines);
      var trees = request.Sources.Select(s => CSharpSyntaxTree.ParseText(s.Text, parse, s.Path ?? string.Empty, Encoding.UTF8));
      var options = new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary,
        optimizationLevel: request.Optimize ? OptimizationLevel.Release : OptimizationLevel.Debug,
        allowUnsafe: request.AllowUnsafe);
      var compilation = CSharpCompilation.Create(Path.GetFileNameWithoutExtension(request.AssemblyName), trees, request.GetMetadataReferences(), options);
      return CompileRequest.TryEmit(compilation, request.Resources, out assembly, out diagnosis);
    }
  }

  public static class VBCompiler
  {
    public static bool TryCompile(VBCompileRequest request, out MemoryStream assembly, out Diagnosis diagnosis)
    {
      var parse = VisualBasicParseOptions.Default.WithLanguageVersion(request.LanguageVersion)
        .WithPreprocessorSymbols(request.Defines.Select(d => new KeyValuePair<string, object>(d, true)));
      var trees = request.Sources.Select(s => VisualBasicSyntaxTree.ParseText(s.Text, parse, s.Path ?? string.Empty, Encoding.UTF8));
      var options = new VisualBasicCompilationOptions(OutputKind.DynamicallyLinkedLibrary,
        optimizationLevel: request.Optimize ? OptimizationLevel.Release : OptimizationLevel.Debug);
      var compilation = VisualBasicCompilation.Create(Path.GetFileNameWithoutExtension(request.AssemblyName), trees, request.GetMetadataReferences(), options);
      return CompileRequest.TryEmit(compilation, request.Resources, out assembly, out diagnosis);
    }
  }
}
