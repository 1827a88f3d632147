// Stands in for the node editor's Grasshopper.Kernel event arguments and handlers of objects, parameters and documents.
using System;
using System.Collections.Generic;

namespace Grasshopper.Kernel
{
  public delegate void ObjectChangedEventHandler(IGH_DocumentObject sender, GH_ObjectChangedEventArgs e);

  public class GH_ObjectChangedEventArgs : EventArgs
  {
    public GH_ObjectChangedEventArgs(IGH_DocumentObject sender, GH_ObjectEventType type, string customType = null)
    {
      Sender = sender;
      Type = type;
      CustomType = customType;
    }

    public IGH_DocumentObject Sender { get; }
    public GH_ObjectEventType Type { get; }
    public string CustomType { get; }
  }

  public class GH_ParamServerEventArgs : EventArgs
  {
    public GH_ParamServerEventArgs(IGH_Param parameter, GH_ParameterSide side, GH_ObjectChangedEventArgs originalArguments)
    {
      Parameter = parameter;
      ParameterSide = side;
      OriginalArguments = originalArguments;
    }

    public IGH_Param Parameter { get; }
    public GH_ParameterSide ParameterSide { get; }
    public GH_ObjectChangedEventArgs OriginalArguments { get; }
  }

  public class GH_VarParamEventArgs : EventArgs
  {
    public GH_VarParamEventArgs(GH_VarParamSide side, int index)
    {
      Side = side;
      Index = index;
    }

    public GH_VarParamSide Side { get; }
    public int Index { get; }
  }

  public class GH_DocObjectEventArgs : EventArgs
  {
    public GH_DocObjectEventArgs(GH_Document document, IEnumerable<IGH_DocumentObject> objects)
    {
      Document = document;
      Objects = new List<IGH_DocumentObject>(objects);
    }

    public GH_Document Document { get; }
    public IList<IGH_DocumentObject> Objects { get; }
  }
}
