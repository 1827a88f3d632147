/*
 * Holds the context of a single script run: the data access object, the owning component, the
 * document that component belongs to, and a legacy proxy document. It also reports the version of
 * the executing assembly.
 */
using System;

using Grasshopper.Kernel;

using RhinoCodePluginGH.Legacy;

namespace RhinoCodePlatform.GH
{
  public class ScriptEnv
  {
    public IGH_Component Component { get; }

    public GH_Document Document { get; }

    public ProxyDocument LegacyDocument { get; }

    public Version Version => System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;

    public IGH_DataAccess DataAccessManager { get; }

    public ScriptEnv(IGH_DataAccess da, IGH_Component component, ProxyDocument proxyDoc)
    {
      Component = component;
      // The document is looked up once, at construction, so it reflects the component's document
      // at that moment.
      Document = component.OnPingDocument();
      LegacyDocument = proxyDoc;
      DataAccessManager = da;
    }
  }
}
