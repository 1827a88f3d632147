using RhinoCodePlatform.Rhino3D.Languages.GH1.Legacy;

namespace RhinoCodePlatform.Rhino3D.Languages.GH1.RunGroups;

/// <summary>
/// A run, debug or profile group that carries the proxy document through the run.
/// </summary>
public interface IGrasshopperRunGroup
{
  ProxyDocument ProxyDocument { get; }
}
