using Microsoft.CodeAnalysis.CSharp;
using System.Collections.Generic;

namespace Rhino.Runtime.Code.Languages.Roslyn.Compiler {
  /// <inheritdoc />
  /// <summary>A compile request.</summary>
  internal class CSharpCompileRequest : CompileRequest<LanguageVersion> {

    /// <summary>Pre-processor variables defined for this request.</summary>
    public IEnumerable<string> Defines { get; set; } = new List<string>();

    /// <summary>
    /// Defines start empty; set them before compiling since parse options read them once.
    /// </summary>
    public CSharpCompileRequest(LanguageVersion langVersion) : base(langVersion) { }
  }
}
