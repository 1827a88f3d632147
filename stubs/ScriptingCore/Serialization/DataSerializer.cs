// Stands in for the scripting runtime's serializers of one data type: they write a value with a tag of its kind and read it back by the tag.
namespace Rhino.Runtime.Code.Serialization
{
  public interface IDataSerializer<T>
  {
    bool TryWrite(IWriter writer, T data);
    bool TryRead(IReader reader, out T data);
  }

  public abstract class DataSerializer<T> : IDataSerializer<T>
  {
    public abstract bool TryWrite(IWriter writer, T data);
    public abstract bool TryRead(IReader reader, out T data);
  }
}
