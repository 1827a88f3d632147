/*
 * Holds one source text and its path; the compiler passes the path to the parser.
 */
namespace Rhino.Runtime.Code.Languages.Roslyn.Compiler {
  /// <summary>Compile request input source.</summary>
  internal class CompileSource {
    public string Text { get; set; }
    public string Path { get; set; }
  }
}
