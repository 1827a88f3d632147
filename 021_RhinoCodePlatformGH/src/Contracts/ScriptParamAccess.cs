namespace RhinoCodePlatform.GH;

/// <summary> How a script parameter receives its data: nothing, one item, a list or a tree. </summary>
public enum ScriptParamAccess
{
  None,
  Item,
  List,
  Tree,
}
