// Stands in for the node editor's Grasshopper.Kernel object interfaces: document objects, components, parameters and variable-parameter components.
using System;
using System.Drawing;
using GH_IO;
using Grasshopper.Kernel.Data;

namespace Grasshopper.Kernel
{
  public interface IGH_InstanceDescription
  {
    string Name { get; set; }
    string NickName { get; set; }
    string Description { get; set; }
    Guid InstanceGuid { get; }
  }

  public interface IGH_DocumentObject : IGH_InstanceDescription, GH_ISerializable
  {
    Guid ComponentGuid { get; }
    Bitmap Icon_24x24 { get; }
    IGH_Attributes Attributes { get; set; }
    void CreateAttributes();
    void NewInstanceGuid();
    bool Obsolete { get; }
    GH_Document OnPingDocument();
    void ExpireSolution(bool recompute);
    event ObjectChangedEventHandler ObjectChanged;
  }

  public interface IGH_ActiveObject : IGH_DocumentObject
  {
    void AddRuntimeMessage(GH_RuntimeMessageLevel level, string text);
    System.Collections.Generic.IList<string> RuntimeMessages(GH_RuntimeMessageLevel level);
  }

  public interface IGH_Component : IGH_ActiveObject
  {
    GH_ComponentParamServer Params { get; }
  }

  public interface IGH_Param : IGH_ActiveObject
  {
    GH_ParamAccess Access { get; set; }
    bool Optional { get; set; }
    string TypeName { get; }
    IGH_Structure VolatileData { get; }
    void ClearData();
    void AddVolatileData(GH_Path path, int index, object data);
    void CollectData();
    /// <summary>The goo type of the parameter's data.</summary>
    Type Type { get; }
    GH_ParamKind Kind { get; }
    GH_ParamData DataType { get; }
    /// <summary>The parameters whose data flows into this one.</summary>
    System.Collections.Generic.List<IGH_Param> Sources { get; }
    int SourceCount { get; }
    bool Locked { get; set; }
    /// <summary>Appends a tree's data to the data of this solution, branch by branch.</summary>
    bool AddVolatileDataTree(IGH_Structure tree);
  }

  /// <summary>The attributes of an object on the canvas.</summary>
  public interface IGH_Attributes
  {
    IGH_DocumentObject DocObject { get; }
    bool Selected { get; set; }
    RectangleF Bounds { get; set; }
    PointF Pivot { get; set; }
    IGH_Attributes GetTopLevel { get; }
    void ExpireLayout();
  }

  /// <summary>A component whose inputs and outputs the user adds and removes.</summary>
  public interface IGH_VariableParameterComponent
  {
    bool CanInsertParameter(GH_ParameterSide side, int index);
    bool CanRemoveParameter(GH_ParameterSide side, int index);
    IGH_Param CreateParameter(GH_ParameterSide side, int index);
    bool DestroyParameter(GH_ParameterSide side, int index);
    void VariableParameterMaintenance();
  }

  /// <summary>The older form of a variable-parameter component.</summary>
  public interface IGH_VarParamComponent
  {
    bool IsInputVariable { get; }
    bool IsOutputVariable { get; }
    bool IsVariableParam(GH_VarParamEventArgs e);
    IGH_Param ConstructVariable(GH_VarParamEventArgs e);
    void ManagerConstructed(GH_VarParamSide side, Grasshopper.GUI.GH_VariableParameterManager manager);
    void ParametersModified(GH_VarParamSide side);
  }

  /// <summary>Replaces an obsolete object in a document by its successor.</summary>
  public interface IGH_UpgradeObject
  {
    DateTime Version { get; }
    Guid UpgradeFrom { get; }
    Guid UpgradeTo { get; }
    IGH_DocumentObject Upgrade(IGH_DocumentObject target, GH_Document document);
  }

  /// <summary>What a viewport preview hands to a component.</summary>
  public interface IGH_PreviewArgs
  {
  }
}
