/*
 * Extends the compile request with Visual Basic preprocessor symbols given as name and value
 * pairs.
 */
using System.Collections.Generic;
using Microsoft.CodeAnalysis.VisualBasic;

namespace Rhino.Runtime.Code.Languages.Roslyn.Compiler;

internal class VBCompileRequest(LanguageVersion langVersion) : CompileRequest<LanguageVersion>(langVersion)
{
  public List<KeyValuePair<string, object>> Defines { get; set; } = [];
}
