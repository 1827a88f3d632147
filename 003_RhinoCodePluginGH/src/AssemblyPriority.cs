/*
 * Starts the Rhino code platform before Grasshopper loads this plugin's components, then lets
 * loading proceed.
 */
using Grasshopper.Kernel;
using RhinoCodePlatform.Rhino3D;

namespace RhinoCodePluginGH
{
  public sealed class AssemblyPriority : GH_AssemblyPriority
  {
    public override GH_LoadingInstruction PriorityLoad()
    {
      Registrar.StartPlatform(true);
      return GH_LoadingInstruction.Proceed;
    }
  }
}
