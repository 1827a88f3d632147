/*
 * A profiling run group that also carries the ProxyDocument given at construction, alongside the
 * base code and optional profile context.
 */
using Rhino.Runtime.Code.Execution.Profiling;

using RhinoCodePlatform.Rhino3D.Languages.GH1.Legacy;


using Rhino.Runtime.Code;

namespace RhinoCodePlatform.Rhino3D.Languages.GH1.RunGroups;

public sealed class Grasshopper1ProfileGroup : ProfileGroup, IGrasshopperRunGroup
{
  public ProxyDocument ProxyDocument { get; }

  public Grasshopper1ProfileGroup(Code code, ProxyDocument proxy) : base(code)
  {
    ProxyDocument = proxy;
  }

  public Grasshopper1ProfileGroup(Code code, ProfileContext context, ProxyDocument proxy) : base(code, context)
  {
    ProxyDocument = proxy;
  }
}
