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
    bool TryReadArray<T>(out T[] values) where T : ISerializable;
    bool TryReadArray<T>(string key, out T[] values);
    bool TryRead<T>(string key, out T value);
    bool TryReadInt32(string key, out int value);
    bool TryReadGuid(string key, out Guid value);
    bool TryReadBoolean(string key, out bool value);
    bool TryReadEnum<T>(string key, out T value) where T : struct, Enum;
    Guid ReadGuid(string key);
    int ReadInt32(string key);
    long ReadInt64(string key);
    /// <summary>A reader of the object written under the key.</summary>
    IReader GetReader(string key);
    /// <summary>The one unnamed string of an object written by <see cref="IWriter.WriteString(string)"/>.</summary>
    string ReadString();
    T[] ReadArray<T>(string key);
    T Read<T>(string key);
    DateTime ReadDateTime(string key);
  }

  public interface IWriter
  {
    void WriteString(string key, string value);
    /// <summary>An object's one unnamed string.</summary>
    void WriteString(string value);
    void WriteDateTime(string key, DateTime value);
    void WriteArray<T>(IEnumerable<T> values);
    void WriteArray<T>(string key, IEnumerable<T> values);
    void Write<T>(string key, T value);
    void WriteInt32(string key, int value);
    void WriteInt64(string key, long value);
    void WriteGuid(string key, Guid value);
    void WriteBoolean(string key, bool value);
    void WriteEnum<T>(string key, T value) where T : struct, Enum;
  }
}
