// Stands in for the scripting runtime's reader and writer of floating-point values, kept as keyed values.
namespace Rhino.Runtime.Code.Serialization
{
  public static class DoubleValues
  {
    public static void WriteDouble(this IWriter writer, string key, double value) => writer.Write(key, value);

    public static double ReadDouble(this IReader reader, string key) => reader.Read<double>(key);
  }
}
