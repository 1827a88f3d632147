// Stands in for the scripting runtime's storage status of a code: from nothing stored, through in step with its storage, to changed since stored.
namespace Rhino.Runtime.Code.Storage
{
  public enum StorageStatus
  {
    None,
    Unknown,
    UnkownSaveStatus,
    Actual,
    Stored,
    Modified,
  }
}
