// Stands in for the scripting runtime's compile resources (named streams embedded in a built assembly) and its C# compile that gives the image or fails.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.CodeAnalysis;
using CS = Microsoft.CodeAnalysis.CSharp;

namespace Rhino.Runtime.Code.Execution
{
  /// <summary>A manifest resource of a built assembly.</summary>
  public class CompileResource
  {
    readonly byte[] m_bytes;

    public string Name { get; }

    /// <summary>The resource's bytes as a new stream.</summary>
    public System.IO.Stream Stream => new MemoryStream(m_bytes);

    public CompileResource(string name, byte[] bytes)
    {
      Name = name;
      m_bytes = bytes;
    }

    public CompileResource(string name, Stream stream) : this(name, ReadAll(stream)) { }

    static byte[] ReadAll(Stream stream)
    {
      using var memory = new MemoryStream();
      stream.CopyTo(memory);
      return memory.ToArray();
    }

    public ResourceDescription ToResourceDescription() => new ResourceDescription(Name, () => new MemoryStream(m_bytes), true);
  }
}

namespace Rhino.Runtime.Code.Execution.Roslyn
{
  public sealed partial class CSharpCompileRequest
  {
    public CSharpCompileRequest(BuildOptions options, string assemblyName, IEnumerable<CompileSource> sources, IEnumerable<CompileReference> references, IEnumerable<CompileResource> resources, bool optimize, bool allowUnsafe)
      : this(options, CS.LanguageVersion.Latest, assemblyName, sources, references, resources.Select(r => r.ToResourceDescription()).ToArray(), optimize, allowUnsafe) { }
  }

  public static partial class CSharpCompiler
  {
    /// <summary>The assembly image; a failed compile throws with its diagnostics.</summary>
    public static MemoryStream Compile(CSharpCompileRequest request) =>
      TryCompile(request, out var assembly, out var diagnosis) ? assembly : throw new Diagnostics.CompileException(diagnosis);
  }
}
