/*
 * Holds a legacy proxy document and an optional data access object for script code. It derives the
 * owning component and the Grasshopper document from the proxy on each read.
 */
using System;
using System.Reflection;
using Grasshopper.Kernel;

namespace RhinoCodePlatform.Rhino3D.GH1.Legacy
{
    public sealed class ProxyScriptEnv
    {
        public ProxyDocument LegacyDocument { get; }
        public IGH_DataAccess DataAccessManager { get; }

        /// <summary>
        /// Computed on every read, so it follows whatever component the proxy currently holds.
        /// Document is whatever that component's OnPingDocument returns.
        /// </summary>
        public IGH_Component Component => LegacyDocument.Component;

        public Grasshopper.Kernel.GH_Document Document => Component.OnPingDocument();
        
        /// <summary>
        /// Reports the version of the assembly containing this class.
        /// </summary>
        public System.Version Version => Assembly.GetExecutingAssembly().GetName().Version;
        
        
        /// <summary>
        /// With this constructor, DataAccessManager stays null.
        /// </summary>
        public ProxyScriptEnv(ProxyDocument proxyDoc) => LegacyDocument = proxyDoc;
    
        public ProxyScriptEnv(ProxyDocument proxyDoc, IGH_DataAccess da)
          : this(proxyDoc) => DataAccessManager = da;
    }    
}
