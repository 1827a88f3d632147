using System;
using Grasshopper.Kernel;

namespace RhinoCodePlatform.Rhino3D.Projects.Plugin.GH
{
  /// <summary>A component that runs a whole document of the project with its contextual inputs and outputs.</summary>
  public sealed class ProjectComponentCTX_/*[[COMPONENT-CLASS]]*/ : ProjectComponent_Base
  {
    public ProjectComponentCTX_/*[[COMPONENT-CLASS]]*/()
      : base("[[COMPONENT-DATA]]", "[[COMPONENT-ICON]]", "[[COMPONENT-NAME]]", "[[COMPONENT-NICKNAME]]", "[[COMPONENT-DESCRIPTION]]", "[[COMPONENT-CATEGORY]]", "[[COMPONENT-SUBCATEGORY]]")
    {
    }

    public override Guid ComponentGuid => new Guid("[[COMPONENT-ID]]");

    public override GH_Exposure Exposure => GH_Exposure./*[[COMPONENT-EXPOSURE]]*/;

    public override bool Obsolete => /*[[COMPONENT-OBSOLETE]]*/;
  }
}
