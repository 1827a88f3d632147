/*
 * A debug run group that also carries the ProxyDocument given at construction, alongside the base
 * code and optional debug context.
 */
using Rhino.Runtime.Code.Execution.Debugging;

using RhinoCodePlatform.Rhino3D.Languages.GH1.Legacy;


using Rhino.Runtime.Code;

namespace RhinoCodePlatform.Rhino3D.Languages.GH1.RunGroups;

public sealed class Grasshopper1DebugGroup : DebugGroup, IGrasshopperRunGroup
{
  public ProxyDocument ProxyDocument { get; }

  public Grasshopper1DebugGroup(Code code, ProxyDocument proxy) : base(code)
  {
    ProxyDocument = proxy;
  }

  public Grasshopper1DebugGroup(Code code, DebugContext context, ProxyDocument proxy) : base(code, context)
  {
    ProxyDocument = proxy;
  }
}
