using Rhino.Runtime.Code.Languages;

namespace RhinoCodePlatform.GH;

/// <summary> Language specs of node-editor documents as scripts. </summary>
public static class ScriptSpecs
{
  /// <summary> Any version of the node-editor document language. </summary>
  public static LanguageSpec Grasshopper { get; } = new LanguageSpec("*.*.grasshopper");
  /// <summary> Version 1 of the node-editor document language. </summary>
  public static LanguageSpec Grasshopper1 { get; } = new LanguageSpec("*.*.grasshopper", "1");
}
