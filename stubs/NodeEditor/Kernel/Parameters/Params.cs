// Stands in for the node editor's Grasshopper.Kernel.Parameters: the text, generic and script-variable parameters.
using System;
using System.Collections.Generic;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Parameters
{
  public class Param_String : GH_Param<GH_String>
  {
    public Param_String() : base("Text", "Txt", "Contains a collection of text fragments", "Params", "Primitive", GH_ParamAccess.item) { }
    public override Guid ComponentGuid => new Guid("{ad60f5af-eb57-4602-93f7-889d024dda74}");
  }

  public class Param_GenericObject : GH_Param<IGH_Goo>
  {
    public Param_GenericObject() : base("Generic Data", "Gen", "Contains a collection of generic data", "Params", "Primitive", GH_ParamAccess.item) { }
    public override Guid ComponentGuid => new Guid("{521f62f9-0b50-4044-935f-fd95e883b8e5}");
  }

  /// <summary>An input of a script: any data, read by the script through its type hint.</summary>
  public class Param_ScriptVariable : GH_Param<IGH_Goo>
  {
    IGH_TypeHint m_hint;

    public Param_ScriptVariable() : base("Variable", "x", "Script variable", "Params", "Util", GH_ParamAccess.item) { }

    public override Guid ComponentGuid => new Guid("{ef00b9cf-3ce6-4a98-9f08-1c14378f3567}");

    public bool AllowTreeAccess { get; set; }
    public bool ShowHints { get; set; }
    public List<IGH_TypeHint> Hints { get; set; } = new List<IGH_TypeHint>();

    /// <summary>Setting another hint raises the custom "hint_changed" event.</summary>
    public IGH_TypeHint TypeHint
    {
      get { return m_hint; }
      set
      {
        if (ReferenceEquals(m_hint, value))
          return;
        m_hint = value;
        OnObjectChanged("hint_changed");
      }
    }

    public override string TypeName => m_hint?.TypeName ?? base.TypeName;
  }

  /// <summary>How a script input casts what it receives to the type the script declares.</summary>
  public interface IGH_TypeHint
  {
    Guid HintID { get; }
    string TypeName { get; }
    bool Cast(object data, out object target);
  }
}
