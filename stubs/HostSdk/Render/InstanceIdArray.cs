// Stands in for the host SDK's Rhino.Render.InstanceIdArray, a native array of content instance ids (callers so far only pass it on).
namespace Rhino.Render
{
  public class InstanceIdArray
  {
  }
}
