// Stands in for the host SDK's Rhino.FileIO.File3dmWriteOptions.
namespace Rhino.FileIO
{
  public class File3dmWriteOptions
  {
    public int Version { get; set; }

    public bool SaveUserData { get; set; } = true;
  }
}
