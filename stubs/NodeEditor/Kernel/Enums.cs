// Stands in for the node editor's Grasshopper.Kernel enumerations used by components and parameters.
namespace Grasshopper.Kernel
{
  public enum GH_ParamAccess
  {
    item,
    list,
    tree,
  }

  public enum GH_RuntimeMessageLevel
  {
    Blank,
    Remark,
    Warning,
    Error,
  }

  public enum GH_Exposure
  {
    hidden = -1,
    primary = 2,
    secondary = 4,
    tertiary = 8,
    quarternary = 16,
    quinary = 32,
    senary = 64,
    septenary = 128,
    octonary = 256,
    obscure = 512,
  }

  public enum GH_ParameterSide
  {
    Input,
    Output,
  }

  public enum GH_VarParamSide
  {
    Input,
    Output,
  }

  /// <summary>What changed on a document object; Custom events carry their own name.</summary>
  public enum GH_ObjectEventType
  {
    NickName = 0,
    NickNameAccepted = 1,
    Icon = 2,
    IconDisplayMode = 3,
    Preview = 4,
    Enabled = 5,
    DataMapping = 6,
    Sources = 7,
    Layout = 8,
    Selected = 9,
    Hidden = 10,
    PersistentData = 11,
    Collapsed = 12,
    Options = 13,
    PreviewCaps = 14,
    Custom = int.MaxValue,
  }

  /// <summary>Whether a parameter drives the data matching of its component.</summary>
  public enum GH_PrincipalState
  {
    IsPrincipal,
    IsNotPrincipal,
    CannotBePrincipal,
  }

  /// <summary>The parts of a parameter that go into its hash.</summary>
  [System.Flags]
  public enum GH_ParamHashFields
  {
    None = 0,
    Name = 1,
    NickName = 2,
    Description = 4,
    TypeName = 8,
    Access = 16,
    Optional = 32,
    Reverse = 64,
    Simplify = 128,
    Graft = 256,
  }

  public enum GH_AutoSaveTrigger
  {
    unknown,
    object_generic,
    solution,
  }
}
