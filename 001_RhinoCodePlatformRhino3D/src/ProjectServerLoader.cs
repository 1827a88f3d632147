/*
 * Factory entry points that return a new Rhino3DProject or a new Rhino3DProjectServer on each
 * call, keeping no state between calls.
 */
using Rhino.Runtime.Code.Platform;
using RhinoCodePlatform.Rhino3D.Projects;

namespace RhinoCodePlatform.Rhino3D
{
  internal static class ProjectServerLoader
  {
    public static IProject CreateProject()
    {
      return new Rhino3DProject();
    }

    public static IProjectServer StartProjectServer()
    {
      return new Rhino3DProjectServer();
    }
  }
}
