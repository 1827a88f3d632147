// Stands in for the scripting runtime's storage data forms: base64 text of stored bytes, and stored bytes read as characters.
using System;
using System.Text;

namespace Rhino.Runtime.Code.Storage
{
  public partial class StorageData
  {
    public static StorageData FromBase64(string base64) => new StorageData(Convert.FromBase64String(base64 ?? string.Empty));

    public string ToBase64() => Convert.ToBase64String(Bytes);

    public static byte[] BytesFromBase64(string base64) => Convert.FromBase64String(base64 ?? string.Empty);

    public static string ToBase64(byte[] bytes) => Convert.ToBase64String(bytes ?? Array.Empty<byte>());
  }

  public partial class StorageCharData
  {
    public StorageCharData(StorageData data) : this(data, null) { }

    /// <summary>The data read as text (UTF-8 unless told otherwise), kept as UTF-8.</summary>
    public StorageCharData(StorageData data, Encoding encoding) : this(GetCharacters(data, encoding), null) { }

    /// <summary>The text; a byte order mark stays in.</summary>
    public string Characters => GetCharacters(this, null);

    /// <summary>The same text without a leading byte order mark.</summary>
    public StorageCharData WithoutBOM() => new StorageCharData(Characters.TrimStart('\uFEFF'));

    public static string ToBase64(string text) => Convert.ToBase64String(new UTF8Encoding(false).GetBytes(text ?? string.Empty));

    public static string StringFromBase64Chars(string base64) => Encoding.UTF8.GetString(Convert.FromBase64String(base64 ?? string.Empty));
  }
}
