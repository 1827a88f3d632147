/*
 * A run group that also carries the ProxyDocument given at construction, alongside the base code
 * and optional run context.
 */
using Rhino.Runtime.Code;
using Rhino.Runtime.Code.Execution;

using RhinoCodePlatform.Rhino3D.Languages.GH1.Legacy;


namespace RhinoCodePlatform.Rhino3D.Languages.GH1.RunGroups;

public sealed class Grasshopper1RunGroup : RunGroup, IGrasshopperRunGroup
{
  public ProxyDocument ProxyDocument { get; }

  public Grasshopper1RunGroup(Code code, ProxyDocument proxy) : base(code)
  {
    ProxyDocument = proxy;
  }

  public Grasshopper1RunGroup(Code code, RunContext context, ProxyDocument proxy) : base(code, context)
  {
    ProxyDocument = proxy;
  }
}
