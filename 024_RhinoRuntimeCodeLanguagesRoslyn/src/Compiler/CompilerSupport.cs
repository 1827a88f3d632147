/*
 * Holds state shared by every compilation: a lock that serializes emission, and the runtime
 * assemblies that are merged into each compilation's references.
 */
using Microsoft.CodeAnalysis;
using Rhino.Runtime.Code.Execution;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Rhino.Runtime.Code.Languages.Roslyn.Compiler {
  internal static class CompilerSupport {
    public static readonly object s_compileLock = new object();


    /// <summary>
    /// The generated script class uses ExecuteContext, so the assembly that defines it must always
    /// be referenced.
    /// </summary>
    public static string[] RuntimeAssemblies { get; } = new List<string> {
      typeof(object).Assembly.Location,
      typeof(DynamicAttribute).Assembly.Location,
      typeof(CompilerSupport).Assembly.Location,
      typeof(ExecuteContext).Assembly.Location
    }.ToArray();

    /// <summary>
    /// The HashSet removes duplicate paths, a null argument throws ArgumentNullException, and
    /// missing files are skipped without any message.
    /// </summary>
    public static List<MetadataReference> BuildMetaRefs(IEnumerable<string> referencePaths) {
      var refs = new HashSet<string>(referencePaths);
      refs.UnionWith(RuntimeAssemblies);
      return refs.Where(p => File.Exists(p))
                 .Select(r => AssemblyMetadata.CreateFromFile(r).GetReference())
                 .ToList();
    }
  }
}
