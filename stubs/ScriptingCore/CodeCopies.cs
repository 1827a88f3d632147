// Stands in for the scripting runtime's code copies and checks: storing a copy of the text elsewhere, reading a stored state back as text, and diagnosing the text without running it.
using System.Linq;
using Rhino.Runtime.Code.Diagnostics;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Storage;

namespace Rhino.Runtime.Code
{
  public sealed class DiagnoseOptions
  {
    public bool Errors { get; set; }
    public bool Warnings { get; set; }
  }

  /// <summary>Reads the text a code had in a stored state.</summary>
  public sealed class CodeSerializer
  {
    public sealed class ReadCode
    {
      internal ReadCode(string text) { Text = text; }

      public string Text { get; }
    }

    public ReadCode Read(StorageState state, Code code) => new ReadCode(StorageCharData.GetCharacters(state.Data, null));
  }

  public abstract partial class Code
  {
    public CodeSerializer Serializer { get; } = new CodeSerializer();

    /// <summary>Writes the text to another storage; the code keeps its own storage.</summary>
    public void StoreCopy(IStorage storage) => storage.Store(new StorageCharData((string)Text));

    /// <summary>Builds the text (without running it) and gives what the build reports, errors and warnings as asked.</summary>
    public Diagnosis Diagnose(DiagnoseOptions options)
    {
      TryBuild(new RunContext(), out var diagnosis);
      return new Diagnosis(diagnosis.Where(d => d.Severity == DiagnosticSeverity.Error ? options.Errors : options.Warnings));
    }
  }
}
