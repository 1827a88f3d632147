// Stands in for the scripting runtime code's status: its last diagnostics, whether its text differs from its storage, and reloading from the storage.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rhino.Runtime.Code.Storage;

namespace Rhino.Runtime.Code
{
  public sealed class CodeDiagnostics : IEnumerable<Diagnostics.Diagnostic>
  {
    readonly Code m_code;
    Diagnostics.Diagnostic[] m_diagnostics = Array.Empty<Diagnostics.Diagnostic>();

    internal CodeDiagnostics(Code code) { m_code = code; }

    public event Action<Code> Changed;

    public void Set(IEnumerable<Diagnostics.Diagnostic> diagnostics)
    {
      m_diagnostics = diagnostics.ToArray();
      Changed?.Invoke(m_code);
    }

    public void Clear() => Set(Enumerable.Empty<Diagnostics.Diagnostic>());

    public IEnumerator<Diagnostics.Diagnostic> GetEnumerator() => ((IEnumerable<Diagnostics.Diagnostic>)m_diagnostics).GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }

  public static class CodeDiagnosticsExtensions
  {
    /// <summary>
    /// An extension property: language codes derived from Code name the Diagnostics namespace inside their members, where a
    /// property of that name would hide it.
    /// </summary>
    extension(Code code)
    {
      /// <summary>What the last build reported.</summary>
      public CodeDiagnostics Diagnostics => code.DiagnosticsOfCode;
    }
  }

  public abstract partial class Code
  {
    CodeDiagnostics m_diagnostics;
    string m_storedText;

    internal CodeDiagnostics DiagnosticsOfCode => m_diagnostics ??= new CodeDiagnostics(this);

    /// <summary>None without a storage or before the code is first loaded or stored; Stored while the text is the one loaded, Modified once it differs.</summary>
    public StorageStatus StoredStatus =>
      !HasStorage || m_storedText is null ? StorageStatus.None : string.Equals(m_storedText, (string)Text, StringComparison.Ordinal) ? StorageStatus.Stored : StorageStatus.Modified;

    /// <summary>Reloads the text from the storage; false without one or when it cannot be read.</summary>
    public bool TryLoad()
    {
      if (!HasStorage)
        return false;
      try
      {
        Load(Storage);
        return true;
      }
      catch (Exception)
      {
        return false;
      }
    }
  }
}
