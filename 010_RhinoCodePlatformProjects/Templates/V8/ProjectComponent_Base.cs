using System;
using System.Drawing;
using Grasshopper.Kernel;

namespace RhinoCodePlatform.Rhino3D.Projects.Plugin.GH
{
  /// <summary>
  /// A component of a script project: it keeps its script data and solves through the project
  /// server, which builds the script's parameters and runs it.
  /// </summary>
  public abstract class ProjectComponent_Base : GH_Component
  {
    readonly string _data;
    readonly Bitmap _icon;
    object _script;

    protected ProjectComponent_Base(string data, string icon, string name, string nickname, string description, string category, string subCategory)
      : base(name, nickname, description, category, subCategory)
    {
      _data = data;
      _icon = AssemblyInfo.ToBitmap(icon);
    }

    protected override Bitmap Icon => _icon;

    protected override void RegisterInputParams(GH_InputParamManager pManager) { }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager) { }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      if (_script == null
          && ProjectInterop.TryInvoke("plugins/v1/gh/deserialize",
               new object[] { "projectId", AssemblyInfo.ProjectId, "projectData", AssemblyInfo.PROJECT_DATA, "scriptData", _data, "component", this },
               out Func<string, object> deserialized))
        _script = deserialized("script");

      if (_script == null
          || !ProjectInterop.TryInvoke("plugins/v1/gh/solve", new object[] { "script", _script, "component", this, "access", DA }, out _))
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed running script of " + Name);
    }
  }
}
