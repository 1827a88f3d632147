// Stands in for the node editor's Grasshopper.Kernel event arguments and handlers of objects, parameters and documents.
using System;
using System.Collections.Generic;

namespace Grasshopper.Kernel
{
  public delegate void ObjectChangedEventHandler(IGH_DocumentObject sender, GH_ObjectChangedEventArgs e);

  public class GH_ObjectChangedEventArgs : EventArgs
  {
    public GH_ObjectChangedEventArgs(GH_ObjectEventType type, string customType = null, object tag = null)
    {
      Type = type;
      CustomType = customType;
      Tag = tag;
    }

    public GH_ObjectEventType Type { get; }
    public string CustomType { get; }
    /// <summary>What the sender hands along with the change.</summary>
    public object Tag { get; }
  }

  public class GH_ParamServerEventArgs : EventArgs
  {
    public GH_ParamServerEventArgs(GH_ObjectChangedEventArgs originalArguments)
    {
      OriginalArguments = originalArguments;
    }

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
    public GH_DocObjectEventArgs(IEnumerable<IGH_DocumentObject> objects)
    {
      Objects = new List<IGH_DocumentObject>(objects);
    }

    public IList<IGH_DocumentObject> Objects { get; }
  }

  public class GH_SolutionEventArgs : EventArgs
  {
    public GH_SolutionEventArgs(GH_Document document)
    {
      Document = document;
    }

    public GH_Document Document { get; }
  }
}
