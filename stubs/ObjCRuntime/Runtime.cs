// Stands in for the macOS UI binding's ObjCRuntime.Runtime: a plain type whose assembly the legacy script compiler references.
namespace ObjCRuntime
{
  public static class Runtime
  {
  }
}
