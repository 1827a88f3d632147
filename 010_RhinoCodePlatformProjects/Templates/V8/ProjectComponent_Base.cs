using System;
using System.Drawing;
using System.Reflection;
using Grasshopper.Kernel;

namespace RhinoCodePlatform.Rhino3D.Projects.Plugin.GH
{
  /// <summary>
  /// A component of a script project: the project server makes its script from the script data,
  /// with the script's inputs and outputs registered on the component, and the script solves it.
  /// </summary>
  public abstract class ProjectComponent_Base : GH_Component
  {
    static object s_project;
    readonly Bitmap _icon;
    readonly object _script;

    protected ProjectComponent_Base(string data, string icon, string name, string nickname, string description, string category, string subCategory)
      : base(name, nickname, description, category, subCategory)
    {
      _icon = AssemblyInfo.ToBitmap(icon);

      if (Project != null
          && ProjectInterop.TryInvoke("plugins/v1/gh/deserialize",
               new object[] { "project", Project, "scriptData", data, "component", this },
               out Func<string, object> deserialized))
        _script = deserialized("script");
    }

    /// <summary>The project of the plug-in's data, read by the project server once for all its components.</summary>
    static object Project
    {
      get
      {
        if (s_project == null
            && ProjectInterop.TryInvoke("plugins/v1/deserialize",
                 new object[] { "projectAssembly", typeof(AssemblyInfo).Assembly, "projectId", AssemblyInfo.ProjectId, "projectData", AssemblyInfo.PROJECT_DATA },
                 out Func<string, object> outputs))
          s_project = outputs("project");
        return s_project;
      }
    }

    protected override Bitmap Icon => _icon;

    protected override void RegisterInputParams(GH_InputParamManager pManager) { }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager) { }

    protected override void BeforeSolveInstance() => Script("BeforeSolve", this);

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      if (_script == null)
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed running script of " + Name);
      else
        Script("Solve", this, DA);
    }

    protected override void AfterSolveInstance() => Script("AfterSolve", this);

    /// <summary>Calls the script's solve step; an error of the script becomes the component's error message.</summary>
    void Script(string step, params object[] args)
    {
      if (_script == null)
        return;
      try
      {
        _script.GetType().GetMethod(step).Invoke(_script, args);
      }
      catch (TargetInvocationException e)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, e.InnerException.Message);
      }
    }
  }
}
