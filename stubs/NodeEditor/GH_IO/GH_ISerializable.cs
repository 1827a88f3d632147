// Stands in for the node editor's GH_IO.GH_ISerializable: an object that writes itself to and reads itself from an archive chunk.
using GH_IO.Serialization;

namespace GH_IO
{
  public interface GH_ISerializable
  {
    bool Write(GH_IWriter writer);
    bool Read(GH_IReader reader);
  }
}
