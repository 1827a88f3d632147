/*
 * Turns a compile request into a loaded in-memory assembly. CreateCSharpCompilation parses every
 * source with the request's language version and preprocessor symbols, gathers references through
 * CompilerSupport.BuildMetaRefs and builds a library compilation. CompileCSharpToAssembly then
 * emits that compilation under the shared compile lock, copies each diagnostic into the request's
 * Messages and loads the emitted bytes. A null result means nothing was emitted, so the caller
 * must read Messages to learn why.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Emit;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Reflection;
using System.Text;

namespace Rhino.Runtime.Code.Languages.Roslyn.Compiler {
  internal static class CSharpCompiler {
    public static Assembly CompileCSharpToAssembly(CSharpCompileRequest cr) {
      var csCompilation = CreateCSharpCompilation(cr);
      // Embedded debug information is written into the assembly image itself, so the stream
      // holding the assembly is the only output that gets loaded.
      var emitOptions = new EmitOptions(false, DebugInformationFormat.Embedded);
      using (var assemblyStream = new MemoryStream()) {
        using (var pdbStream = new MemoryStream()) {
          // The static lock in CompilerSupport serializes emission across all callers of this
          // method.
          lock (CompilerSupport.s_compileLock) {
            EmitResult emitResult;
            if (cr.Debug) {
              emitResult = csCompilation.Emit(assemblyStream, embeddedTexts: null, pdbStream: null, cancellationToken: default, options: emitOptions);
            } else {
              emitResult = csCompilation.Emit(assemblyStream, embeddedTexts: null, pdbStream: null, cancellationToken: default, options: emitOptions);
            }
            // All diagnostics are appended, warnings included, whether or not emission succeeded;
            // a reused request keeps earlier messages too.
            foreach (var diag in emitResult.Diagnostics) {
              cr.Messages.Add(diag.ToString());
            }
          }

          _ = assemblyStream.Seek(0, SeekOrigin.Begin);

          // Only a non-empty stream is loaded; otherwise control falls through to the null return.
          if (assemblyStream.Length > 0) {
            // ToArray copies the whole buffer regardless of the stream position.
            return Assembly.Load(assemblyStream.ToArray());
          }
        }
      }
      return null;
    }

    private static CSharpCompilation CreateCSharpCompilation(CSharpCompileRequest cr) {
      var parseOpts = CSharpParseOptions.Default
                  .WithLanguageVersion(cr.LangVersion)
                  .WithPreprocessorSymbols(cr.Defines);

      var syntaxTrees = new List<SyntaxTree>();
      if (cr.Debug) {
        // The DEBUG symbol is added to the parse options, leaving the caller's source untouched.
        parseOpts = parseOpts.WithPreprocessorSymbols(new List<string>(parseOpts.PreprocessorSymbolNames) { "DEBUG" });
      }
      foreach (var source in cr.Sources) {
        var syntaxTree = CSharpSyntaxTree.ParseText(source.Text, parseOpts, path: source.Path, encoding: Encoding.UTF8);
        syntaxTrees.Add(syntaxTree);
      }

      // The request's reference paths are merged with the runtime assemblies, and paths that do
      // not exist are dropped.
      var refs = CompilerSupport.BuildMetaRefs(cr.ReferencePaths);

      var opts = new CSharpCompilationOptions(
        OutputKind.DynamicallyLinkedLibrary,
        false,
        null,
        null,
        null,
        null,
        OptimizationLevel.Debug,
        false,
        false,
        null,
        null,
        default(ImmutableArray<byte>),
        null,
        Platform.AnyCpu,
        ReportDiagnostic.Default,
        4,
        null,
        true,
        false,
        null,
        null,
        null,
        null,
        null,
        false,
        MetadataImportOptions.Public,
        NullableContextOptions.Disable);
      // These calls override the constructor arguments: arithmetic in checked contexts throws on
      // overflow, and Debug=false gives Release optimization.
      opts = opts.WithOverflowChecks(true)
              .WithPlatform(Platform.AnyCpu)
              .WithOptimizationLevel(cr.Debug ? OptimizationLevel.Debug : OptimizationLevel.Release);
      // Unless the caller set one, the assembly name is the lowercase GUID that CompileRequest
      // generates.
      return CSharpCompilation.Create(cr.AssemblyName, syntaxTrees, refs, opts);
    }
  }
}
