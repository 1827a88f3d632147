// Stands in for the node editor's Grasshopper.Kernel.GH_ComponentServer: the object types of the loaded assemblies, each behind a proxy that makes one.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Grasshopper.Kernel
{
  public interface IGH_ObjectProxy
  {
    Guid Guid { get; }
    Type Type { get; }
    IGH_DocumentObject CreateInstance();
  }

  public class GH_ComponentServer
  {
    sealed class Proxy : IGH_ObjectProxy
    {
      public Proxy(Type type, Guid guid)
      {
        Type = type;
        Guid = guid;
      }

      public Guid Guid { get; }
      public Type Type { get; }
      public IGH_DocumentObject CreateInstance() => (IGH_DocumentObject)Activator.CreateInstance(Type);
    }

    /// <summary>A proxy for every public, non-abstract object type with a parameterless constructor in the loaded assemblies.</summary>
    public List<IGH_ObjectProxy> ObjectProxies
    {
      get
      {
        var proxies = new List<IGH_ObjectProxy>();
        foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic))
        {
          Type[] types;
          try { types = assembly.GetExportedTypes(); }
          catch (Exception) { continue; }
          foreach (var type in types)
          {
            if (type.IsAbstract || type.ContainsGenericParameters || !typeof(IGH_DocumentObject).IsAssignableFrom(type) || type.GetConstructor(Type.EmptyTypes) is null)
              continue;
            try { proxies.Add(new Proxy(type, ((IGH_DocumentObject)Activator.CreateInstance(type)).ComponentGuid)); }
            catch (Exception) { }
          }
        }
        return proxies;
      }
    }

    public IGH_DocumentObject EmitObject(Guid id) => ObjectProxies.FirstOrDefault(p => p.Guid == id)?.CreateInstance();
  }
}
