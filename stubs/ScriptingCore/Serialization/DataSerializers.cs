// Stands in for the scripting runtime's type serializers: a type names a serializer that tags the concrete type of each written value and picks it back on read.
using System;

namespace Rhino.Runtime.Code.Serialization
{
  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, Inherited = false)]
  public sealed class DataSerializerAttribute : Attribute
  {
    public Type SerializerType { get; }

    public DataSerializerAttribute(Type serializerType) { SerializerType = serializerType; }
  }

  public abstract class DataTypeSerializer
  {
    public abstract bool TryWriteType(IWriter writer, Type dataType);
    public abstract bool TryReadType(IReader reader, out Type dataType);
  }
}
