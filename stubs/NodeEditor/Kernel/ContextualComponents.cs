// Stands in for the node editor's contextual prompt parameters (Grasshopper.Kernel.ContextualComponents.Get*Parameter): parameters of a document run as a command, each asking for one kind of value with a prompt.
using Grasshopper.Kernel.Parameters;

namespace Grasshopper.Kernel
{
  public static class ContextualComponents
  {
    public class GetStringParameter : Param_String, IGH_ContextualParameter { public string Prompt { get; set; } }

    public class GetFilePathParameter : Param_FilePath, IGH_ContextualParameter { public string Prompt { get; set; } }

    public class GetBooleanParameter : Param_Boolean, IGH_ContextualParameter { public string Prompt { get; set; } }

    public class GetPointParameter : Param_Point, IGH_ContextualParameter { public string Prompt { get; set; } }

    public class GetLineParameter : Param_Line, IGH_ContextualParameter { public string Prompt { get; set; } }

    public class GetPlaneParameter : Param_Plane, IGH_ContextualParameter { public string Prompt { get; set; } }

    public class GetDataParameter : Param_GenericObject, IGH_ContextualParameter { public string Prompt { get; set; } }

    public class GetModelObjectParameter : Rhinoceros.Model.Params.Param_ModelObject, IGH_ContextualParameter { public string Prompt { get; set; } }

    public class GetIntegerParameter : Param_Integer, IGH_ContextualParameter
    {
      public string Prompt { get; set; }
      internal int Minimum { get; set; } = int.MinValue;
      internal int Maximum { get; set; } = int.MaxValue;
    }

    public class GetNumberParameter : Param_Number, IGH_ContextualParameter
    {
      public string Prompt { get; set; }
      internal double Minimum { get; set; } = double.MinValue;
      internal double Maximum { get; set; } = double.MaxValue;
    }

    public class GetGeometryParameter : Param_Geometry, IGH_ContextualParameter
    {
      public string Prompt { get; set; }
      internal Rhino.DocObjects.ObjectType GeometryFilter { get; set; }
      internal int AnnotationTypeFilter { get; set; }
    }
  }
}
