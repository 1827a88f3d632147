// Stands in for the CAD host's plug-in loading: loads a plug-in file (.rhp) by its path, as the host's plug-in manager does.
using System;
using System.IO;
using System.Reflection;
using Rhino;
using Rhino.Commands;

namespace Host
{
  public class LoadPlugInCommand : Command
  {
    public override string EnglishName => "LoadPlugIn";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      Console.Write("Plug-in file to load: ");
      var path = Console.ReadLine()?.Trim();
      if (Console.IsInputRedirected)
        Console.WriteLine(path);
      if (string.IsNullOrEmpty(path))
        return Result.Cancel;
      if (!File.Exists(path))
      {
        RhinoApp.WriteLine($"File not found: {path}");
        return Result.Failure;
      }
      Program.Load(Assembly.LoadFrom(path));
      return Result.Success;
    }
  }
}
