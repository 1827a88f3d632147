// Stands in for the scripting runtime's reader/writer serializers: keyed values and arrays of serializable objects.
using System;
using System.Collections.Generic;

namespace Rhino.Runtime.Code.Serialization
{
  public interface ISerializable
  {
    void Read(IReader reader);
    void Write(IWriter writer);
  }

  /// <summary>Marks the constructor a reader creates an object with.</summary>
  [AttributeUsage(AttributeTargets.Constructor)]
  public sealed class DataConstructorAttribute : Attribute { }

  public interface IReader
  {
    bool TryReadString(string key, out string value);
    bool TryReadDateTime(string key, out DateTime value);
    bool TryReadArray<T>(out T[] values) where T : ISerializable, new();
  }

  public interface IWriter
  {
    void WriteString(string key, string value);
    void WriteDateTime(string key, DateTime value);
    void WriteArray<T>(IEnumerable<T> values) where T : ISerializable;
  }
}
