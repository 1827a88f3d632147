// Stands in for the host SDK's command result codes.
namespace Rhino.Commands
{
  public enum Result
  {
    Success,
    Cancel,
    Nothing,
    Failure
  }
}
