/*
 * Carries everything one compilation needs: the assembly name, sources, reference paths, language
 * version and debug flag. It also carries the Messages list, which the compiler fills with
 * diagnostics.
 */
using System;
using System.Collections.Generic;

namespace Rhino.Runtime.Code.Languages.Roslyn.Compiler {
  /// <inheritdoc />
  /// <summary>A compile request.</summary>
  internal class CompileRequest<TLanguageVersion> {
    /// <summary>
    /// Each request gets a fresh lowercase GUID as its assembly name.
    /// </summary>
    public string AssemblyName { get; set; } = Guid.NewGuid().ToString().ToLower();
    public IEnumerable<CompileSource> Sources { get; set; } = new List<CompileSource>();
    public IEnumerable<string> ReferencePaths { get; set; } = new List<string>();
    public List<string> Messages { get; set; } = new List<string>();
    public TLanguageVersion LangVersion { get; set; }
    public bool Debug { get; set; }

    public CompileRequest(TLanguageVersion langVersion) {
      LangVersion = langVersion;
    }
  }
}
