/*
 * Finds the scripting runtime's RhinoCode type by reflection across the loaded assemblies and
 * fills a new invoke context's named inputs from a flat name/value array. It then offers that
 * context to each project server in turn, and the first server that accepts the endpoint supplies
 * the outputs through a lookup closure.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;

namespace RhinoCodePlatform.Rhino3D.Projects.Plugin
{
  /// <summary>
  /// Reaches the scripting runtime's project servers at run time (the plug-in is built against the
  /// host SDK only) and invokes a server endpoint with named inputs; the outputs come back by name.
  /// </summary>
  internal static class ProjectInterop
  {
    public static bool TryInvoke(string endpoint, object[] inputs, out Func<string, object> outputs)
    {
      outputs = null;

      Type rhinoCode = AppDomain.CurrentDomain.GetAssemblies()
        .Select(a => a.GetType("Rhino.Runtime.Code.RhinoCode", false))
        .FirstOrDefault(t => t != null);
      // Returns false when no loaded assembly defines RhinoCode, and outputs stays null.
      if (rhinoCode == null)
        return false;

      Type contextType = rhinoCode.Assembly.GetType("Rhino.Runtime.Code.Execution.InvokeContext", true);
      object context = Activator.CreateInstance(contextType);
      object ins = contextType.GetProperty("Inputs").GetValue(context);
      PropertyInfo inItem = ins.GetType().GetProperty("Item", new[] { typeof(string) });
      // Inputs are read in pairs, name then value; with an odd length the last entry is dropped,
      // so 5 entries set 2 inputs.
      for (int i = 0; i + 1 < inputs.Length; i += 2)
        inItem.SetValue(ins, inputs[i + 1], new object[] { (string)inputs[i] });

      object servers = rhinoCode.GetProperty("ProjectServers").GetValue(null);
      IEnumerable all = (IEnumerable)servers.GetType().GetMethod("Query", Type.EmptyTypes).Invoke(servers, null);
      foreach (object server in all)
      {
        MethodInfo invoke = server.GetType().GetMethod("TryInvoke", new[] { typeof(string), contextType });
        // Servers are tried in the order Query returns them, and the loop stops at the first one
        // that returns true, so later servers never get the call.
        if ((bool)invoke.Invoke(server, new object[] { endpoint, context }))
        {
          object outs = contextType.GetProperty("Outputs").GetValue(context);
          PropertyInfo outItem = outs.GetType().GetProperty("Item", new[] { typeof(string) });
          // The closure reads the outputs lazily: each call looks up the name on the same context.
          outputs = name => outItem.GetValue(outs, new object[] { name });
          return true;
        }
      }

      return false;
    }
  }
}
