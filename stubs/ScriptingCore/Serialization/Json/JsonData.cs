// Stands in for the scripting runtime's JSON reader and writer of serializable objects: keyed values in a JSON object, serializable values as nested objects.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using Rhino.Runtime.Code.Languages;

namespace Rhino.Runtime.Code.Serialization.Json
{
  static class JsonData
  {
    internal const string ValuesKey = "$values";
    internal const string ValueKey = "$value";
    const string TypeKey = "$type";

    internal static readonly JsonSerializerOptions Options = new JsonSerializerOptions { Converters = { new LanguageSpecJsonConverter() } };

    /// <summary>A serializable value of another type than the declared one keeps its type name, so it reads back as that type.</summary>
    /// <summary>The serializer named by the type or the nearest base type that names one.</summary>
    static DataTypeSerializer GetTypeSerializer(Type type)
    {
      for (var t = type; t is not null; t = t.BaseType)
        if (t.GetCustomAttribute<DataSerializerAttribute>(false) is { } attribute)
          return (DataTypeSerializer)Activator.CreateInstance(attribute.SerializerType);
      return null;
    }

    /// <summary>The serializer of an interface (an IDataSerializer of it in the interface's assembly), which writes and reads its values; null when it has none.</summary>
    static object GetDataSerializer(Type type, out Type dataSerializer)
    {
      var contract = type.IsInterface ? typeof(IDataSerializer<>).MakeGenericType(type) : null;
      dataSerializer = contract;
      if (contract is null)
        return null;
      Type serializerType;
      lock (s_dataSerializers)
        if (!s_dataSerializers.TryGetValue(type, out serializerType))
          s_dataSerializers[type] = serializerType = type.Assembly.GetTypes().FirstOrDefault(t => !t.IsAbstract && contract.IsAssignableFrom(t));
      return serializerType is null ? null : Activator.CreateInstance(serializerType, nonPublic: true);
    }

    static readonly Dictionary<Type, Type> s_dataSerializers = new Dictionary<Type, Type>();

    internal static JsonNode ToNode(object value, Type declaredType)
    {
      if (value is null)
        return null;
      if (value is ISerializable serializable)
      {
        var writer = new JsonDataWriter();
        if (GetDataSerializer(declaredType, out var dataSerializer) is { } serializer
            && (bool)dataSerializer.GetMethod("TryWrite").Invoke(serializer, new[] { writer, value }))
          return writer.Root;
        var type = value.GetType();
        if (GetTypeSerializer(declaredType) is { } typeSerializer)
          typeSerializer.TryWriteType(writer, type);
        else if (type != declaredType)
          writer.Root[TypeKey] = type.FullName + ", " + type.Assembly.GetName().Name;
        serializable.Write(writer);
        return writer.Root;
      }
      if (value is Guid guid)
        return JsonValue.Create(guid.ToString());
      return JsonSerializer.SerializeToNode(value, value.GetType(), Options);
    }

    internal static object FromNode(JsonNode node, Type type)
    {
      if (node is null)
        return null;
      if (typeof(ISerializable).IsAssignableFrom(type) && node is JsonObject obj)
      {
        if (GetDataSerializer(type, out var dataSerializer) is { } serializer)
        {
          var args = new object[] { new JsonDataReader(obj), null };
          return (bool)dataSerializer.GetMethod("TryRead").Invoke(serializer, args) ? args[1] : null;
        }
        if (GetTypeSerializer(type) is { } typeSerializer && typeSerializer.TryReadType(new JsonDataReader(obj), out var dataType))
          type = dataType;
        else if (obj.TryGetPropertyValue(TypeKey, out var typeName))
          type = Type.GetType(typeName.GetValue<string>(), throwOnError: true);
        var value = (ISerializable)Activator.CreateInstance(type, nonPublic: true);
        value.Read(new JsonDataReader(obj));
        return value;
      }
      if (type == typeof(Guid))
        return Guid.Parse(node.GetValue<string>());
      return node.Deserialize(type, Options);
    }
  }

  /// <summary>Writes keyed values into a JSON object.</summary>
  public sealed class JsonDataWriter : IWriter
  {
    public JsonObject Root { get; } = new JsonObject();

    public void WriteString(string key, string value) => Root[key] = value;
    public void WriteDateTime(string key, DateTime value) => Root[key] = value.ToString("o");
    public void WriteArray<T>(IEnumerable<T> values) => WriteArray(JsonData.ValuesKey, values);
    public void WriteArray<T>(string key, IEnumerable<T> values) => Root[key] = new JsonArray(values.Select(v => JsonData.ToNode(v, typeof(T))).ToArray());
    public void Write<T>(string key, T value) => Root[key] = JsonData.ToNode(value, typeof(T));
    public void WriteString(string value) => WriteString(JsonData.ValueKey, value);
    public void WriteInt32(string key, int value) => Root[key] = value;
    public void WriteInt64(string key, long value) => Root[key] = value;
    public void WriteGuid(string key, Guid value) => Root[key] = value.ToString();
    public void WriteBoolean(string key, bool value) => Root[key] = value;
    // The first name declared for the value, so an enum's later alias names are never written.
    public void WriteEnum<T>(string key, T value) where T : struct, Enum =>
      Root[key] = typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(f => value.Equals(f.GetValue(null)))?.Name ?? value.ToString();
  }

  /// <summary>Reads keyed values from a JSON object.</summary>
  public sealed class JsonDataReader : IReader
  {
    readonly JsonObject m_root;

    public JsonDataReader(JsonObject root) { m_root = root; }

    bool TryGet<T>(string key, out T value)
    {
      value = default;
      if (!m_root.TryGetPropertyValue(key, out var node) || node is null)
        return false;
      value = (T)JsonData.FromNode(node, typeof(T));
      return true;
    }

    public bool TryReadString(string key, out string value) => TryGet(key, out value);
    public bool TryReadDateTime(string key, out DateTime value)
    {
      value = default;
      return TryGet(key, out string text) && DateTime.TryParse(text, null, System.Globalization.DateTimeStyles.RoundtripKind, out value);
    }
    public bool TryReadArray<T>(out T[] values) where T : ISerializable => TryReadArray(JsonData.ValuesKey, out values);
    public bool TryReadArray<T>(string key, out T[] values)
    {
      values = null;
      if (!m_root.TryGetPropertyValue(key, out var node) || node is not JsonArray array)
        return false;
      values = array.Select(n => (T)JsonData.FromNode(n, typeof(T))).ToArray();
      return true;
    }
    public bool TryRead<T>(string key, out T value) => TryGet(key, out value);
    public bool TryReadInt32(string key, out int value) => TryGet(key, out value);
    public bool TryReadGuid(string key, out Guid value) => TryGet(key, out value);
    public bool TryReadBoolean(string key, out bool value) => TryGet(key, out value);
    public bool TryReadEnum<T>(string key, out T value) where T : struct, Enum
    {
      value = default;
      return TryGet(key, out string text) && Enum.TryParse(text, out value);
    }
    public Guid ReadGuid(string key) => Read<Guid>(key);
    public int ReadInt32(string key) => Read<int>(key);
    public long ReadInt64(string key) => Read<long>(key);
    public IReader GetReader(string key) => m_root[key] is JsonObject obj ? new JsonDataReader(obj) : throw new KeyNotFoundException(key);
    public string ReadString() => Read<string>(JsonData.ValueKey);
    public T[] ReadArray<T>(string key) => TryReadArray(key, out T[] values) ? values : throw new KeyNotFoundException(key);
    public T Read<T>(string key) => TryGet(key, out T value) ? value : throw new KeyNotFoundException(key);
    public DateTime ReadDateTime(string key) => TryReadDateTime(key, out var value) ? value : throw new KeyNotFoundException(key);
  }
}
