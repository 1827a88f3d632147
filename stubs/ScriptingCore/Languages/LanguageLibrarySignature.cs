// Stands in for the scripting runtime's signature of a set of language libraries: what tells two sets of shared libraries apart.
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Runtime.Code.Languages
{
  public static class LanguageLibrarySignature
  {
    /// <summary>The names of the libraries in order, joined; a code's libraries have the signature of the set they were set from.</summary>
    public static string ComputeSignature(this IEnumerable<ILanguageLibrary> libraries) => string.Join(";", libraries.Select(l => l.Name));
  }
}
