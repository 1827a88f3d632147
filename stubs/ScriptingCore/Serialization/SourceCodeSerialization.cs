// Stands in for the scripting runtime's serialization helpers of a source code's identity.
using Rhino.Runtime.Code.Execution;

namespace Rhino.Runtime.Code.Serialization
{
  public static class SourceCodeSerialization
  {
    public static void ReadId(this SourceCode code, IReader reader, string key)
    {
      if (reader.TryReadGuid(key, out var id))
        code.Id = id;
    }

    public static void WriteId(this SourceCode code, IWriter writer, string key) => writer.WriteGuid(key, code.Id);
  }
}
