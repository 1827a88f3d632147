// Stands in for the CAD host's plug-in loading: loads a plug-in file (.rhp) by its path, as the host's plug-in manager does.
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
      var read = Program.ReadFileName("Plug-in file to load", out var path);
      if (read != Result.Success)
        return read;
      Program.Load(Assembly.LoadFrom(path));
      return Result.Success;
    }
  }
}
