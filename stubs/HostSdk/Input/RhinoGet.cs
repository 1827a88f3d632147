// Stands in for the host SDK's Rhino.Input.RhinoGet: whether a command-line get is waiting for its answer.
namespace Rhino.Input
{
  public static class RhinoGet
  {
    public static bool InGet(RhinoDoc doc)
    {
      return CommandLineInput.IsReading;
    }
  }
}
