// Stands in for the CAD host's plug-in loading: loads a plug-in file (.rhp) by its path, as the host's plug-in manager does; a node-editor library (.gha) loads into the node editor.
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
      var read = Program.ReadFileName("Plug-in file to load", out var path);
      if (read != Result.Success)
        return read;
      var assembly = Assembly.LoadFrom(path);
      if (string.Equals(Path.GetExtension(path), ".gha", System.StringComparison.OrdinalIgnoreCase))
        NodeEditor.Load(assembly);
      else
        Program.Load(assembly);
      return Result.Success;
    }
  }
}
