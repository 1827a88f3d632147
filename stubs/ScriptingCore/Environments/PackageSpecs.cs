// Stands in for the scripting runtime's package specs of a code and their package entries (package lines are not read here, so a code asks for none).
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Execution;

namespace Rhino.Runtime.Code.Environments
{
  public sealed class PackageSpecs
  {
    public PackageSpecEntrySet Packages { get; } = new PackageSpecEntrySet();

    public bool TryResolveReferences(Uri source, IEnviron environ, out IEnumerable<CompileReference> references, out IEnumerable<Diagnostic> diagnostics)
    {
      references = Enumerable.Empty<CompileReference>();
      diagnostics = Enumerable.Empty<Diagnostic>();
      return true;
    }
  }

  /// <summary>The package entries of a code: none, so they resolve to no references.</summary>
  public sealed class PackageSpecEntrySet
  {
    public bool TryResolveReferences(Code code, out IEnumerable<CompileReference> references, out IEnumerable<Diagnostic> diagnostics)
    {
      references = Enumerable.Empty<CompileReference>();
      diagnostics = Enumerable.Empty<Diagnostic>();
      return true;
    }
  }
}
