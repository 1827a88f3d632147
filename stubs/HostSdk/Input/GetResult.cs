// Stands in for the host SDK's Rhino.Input.GetResult, the outcome of a command-line get.
namespace Rhino.Input
{
  public enum GetResult
  {
    Cancel,
    Nothing,
    Option,
    Object
  }
}
