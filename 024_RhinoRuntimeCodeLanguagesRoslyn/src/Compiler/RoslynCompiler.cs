/*
 * Compiles the Visual Basic sources of a request into an assembly loaded from memory.
 * CreateVisualBasicCompilation parses each source with the request's language version and
 * preprocessor symbols, adds the metadata references and sets library options.
 * CompileVisualBasicToAssembly emits while holding CompilerSupport.s_compileLock and copies every
 * diagnostic into cr.Messages before loading the bytes.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Emit;
using Microsoft.CodeAnalysis.VisualBasic;

namespace Rhino.Runtime.Code.Languages.Roslyn.Compiler;

internal static class RoslynCompiler
{
  public static Assembly CompileVisualBasicToAssembly(VBCompileRequest cr)
  {
    VisualBasicCompilation compilation = CreateVisualBasicCompilation(cr);
    EmitOptions eoCecil = new();

    using MemoryStream peStream = new();
    using MemoryStream pdbStream = new();

    // The lock covers both emitting and recording diagnostics, so messages from one emit are added
    // as a block.
    lock (CompilerSupport.s_compileLock)
    {
      EmitResult result = cr.Debug
        ? compilation.Emit(peStream, pdbStream, options: eoCecil)
        : compilation.Emit(peStream, options: eoCecil);

      foreach (Diagnostic diagnostic in result.Diagnostics)
        cr.Messages.Add(diagnostic.ToString());
    }

    peStream.Seek(0, SeekOrigin.Begin);
    // An empty PE stream means nothing was emitted, and null is returned; the diagnostics already
    // in cr.Messages give the reason.
    if (peStream.Length > 0)
    {
      // The symbol stream is written only in debug mode, so it is passed to Load only then.
      if (cr.Debug)
        return Assembly.Load(peStream.ToArray(), pdbStream.ToArray());

      return Assembly.Load(peStream.ToArray());
    }

    return null;
  }

  static VisualBasicCompilation CreateVisualBasicCompilation(VBCompileRequest cr)
  {
    VisualBasicParseOptions parseOptions = VisualBasicParseOptions.Default
      .WithLanguageVersion(cr.LangVersion)
      .WithPreprocessorSymbols(cr.Defines);
    List<SyntaxTree> syntaxTrees = [];
    // Passing the source path lets diagnostics and debug symbols point back to that source.
    foreach (CompileSource item in cr.Sources)
      syntaxTrees.Add(VisualBasicSyntaxTree.ParseText(item.Text, parseOptions, item.Path, Encoding.UTF8));

    List<MetadataReference> metaRefs = CompilerSupport.BuildMetaRefs(cr.ReferencePaths);

    // Optimization follows Debug, so a debug build gets both unoptimized code and a PDB.
    VisualBasicCompilationOptions compilationOptions =
      new(OutputKind.DynamicallyLinkedLibrary, scriptClassName: "Script")
        .WithOverflowChecks(true)
        .WithPlatform(Platform.AnyCpu)
        .WithOptimizationLevel(cr.Debug ? OptimizationLevel.Debug : OptimizationLevel.Release);

    return VisualBasicCompilation.Create(cr.AssemblyName, syntaxTrees, metaRefs, compilationOptions);
  }
}
