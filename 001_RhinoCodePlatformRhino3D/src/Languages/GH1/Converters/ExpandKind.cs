namespace RhinoCodePlatform.Rhino3D.Languages.GH1.Converters;

/// <summary>
/// How a value is walked when it is converted: as one item, as a list, as a dictionary, or as one
/// of the node editor's trees.
/// </summary>
public enum ExpandKind
{
  Item,
  Enumerable,
  Dictionary,
  GH_Struct,
  GH_DataTree,
}
