// Stands in for the node editor's binary archive form: here the archive's XML as UTF-8 bytes.
using System.Text;

namespace GH_IO.Serialization
{
  public partial class GH_Archive
  {
    public byte[] Serialize_Binary() => Encoding.UTF8.GetBytes(Serialize_Xml());

    public bool Deserialize_Binary(byte[] data) => data != null && data.Length > 0 && Deserialize_Xml(Encoding.UTF8.GetString(data));
  }
}
