/*
 * Host targets for a command, each tagged with a short serialization name.
 */
using Rhino.Runtime.Code.Serialization;

namespace RhinoCodePlatform.Rhino3D.Projects
{
  public enum Rhino3DCommandTarget
  {
    [EnumValueName("rhino")] Rhino = 0,
    [EnumValueName("gh1")] Grasshopper1 = 1,
    [EnumValueName("gh2")] Grasshopper2 = 2
  }
}
