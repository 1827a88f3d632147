// Stands in for the host SDK's Rhino.Runtime.AssemblyResolver: finds assemblies the runtime cannot find among files registered with it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Rhino.Runtime
{
  public static class AssemblyResolver
  {
    static readonly List<string> s_files = new List<string>();

    /// <summary>Registers a file; an assembly of the same name that fails to load is then loaded from it.</summary>
    public static void AddSearchFile(string file)
    {
      lock (s_files)
      {
        if (s_files.Count == 0)
          AppDomain.CurrentDomain.AssemblyResolve += Resolve;
        if (!s_files.Contains(file))
          s_files.Add(file);
      }
    }

    static Assembly Resolve(object sender, ResolveEventArgs args)
    {
      var name = new AssemblyName(args.Name).Name;
      lock (s_files)
      {
        foreach (var file in s_files)
          if (string.Equals(Path.GetFileNameWithoutExtension(file), name, StringComparison.OrdinalIgnoreCase) && File.Exists(file))
            return Assembly.LoadFrom(file);
      }
      return null;
    }
  }
}
