// Stands in for the host SDK's Rhino.Runtime.Utilities: what to do with null items when marshalling arrays.
namespace Rhino.Runtime
{
  public static class Utilities
  {
    public enum NullItemsResponse
    {
      Throw
    }
  }
}
