// Stands in for the scripting runtime's run context stream: a stream that keeps what a run writes, read back as text.
using System.IO;
using System.Text;

namespace Rhino.Runtime.Code.Execution
{
  public class RunContextStream : MemoryStream
  {
    /// <summary>What was written since the last reset, as UTF-8 text.</summary>
    public string GetContents() => Encoding.UTF8.GetString(ToArray());

    /// <summary>Drops what was written.</summary>
    public void Reset() => SetLength(0);
  }
}
