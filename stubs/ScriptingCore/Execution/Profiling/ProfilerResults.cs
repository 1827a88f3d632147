// Stands in for the scripting runtime's profiler results: the time-stamped entries of every profiled run and the context each run ran in.
using System.Collections.Generic;
using System.Linq;
using Rhino.Runtime.Code.Execution.Profiling.Measures;

namespace Rhino.Runtime.Code.Execution.Profiling
{
  public sealed class ProfilerResults
  {
    readonly List<ContextIdentity> m_contexts = new List<ContextIdentity>();
    readonly List<QueryEntry> m_entries = new List<QueryEntry>();

    public int GetRunCount() { lock (m_entries) return m_contexts.Count; }

    /// <summary>The context of a run, counted from one; Unknown for a run not made.</summary>
    public ContextIdentity GetContext(int run)
    {
      lock (m_entries)
        return run >= 1 && run <= m_contexts.Count ? m_contexts[run - 1] : ContextIdentity.Unknown;
    }

    internal IReadOnlyList<QueryEntry> Entries { get { lock (m_entries) return m_entries.ToArray(); } }

    internal void BeginRun(ContextIdentity context) { lock (m_entries) m_contexts.Add(context); }

    internal void Add(QueryEntry entry) { lock (m_entries) m_entries.Add(entry); }

    internal void Clear()
    {
      lock (m_entries)
      {
        m_contexts.Clear();
        m_entries.Clear();
      }
    }
  }
}
