// Stands in for the scripting runtime's text references: the sources a code's text sees, from its own load lines and from the library the editor found it in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rhino.Runtime.Code.Execution;

namespace Rhino.Runtime.Code.Text
{
  public sealed class SourceCodeReferences : IEnumerable<SourceCode>
  {
    readonly Func<IEnumerable<SourceCode>> m_own;
    readonly List<SourceCode> m_set = new List<SourceCode>();

    internal SourceCodeReferences(Func<IEnumerable<SourceCode>> own) { m_own = own; }

    /// <summary>Replaces the sources set from outside the code (the other codes of its library).</summary>
    public void Set(IEnumerable<SourceCode> sources)
    {
      m_set.Clear();
      m_set.AddRange(sources);
    }

    public void Clear() => m_set.Clear();

    public IEnumerator<SourceCode> GetEnumerator() => m_own().Concat(m_set.ToArray()).GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
