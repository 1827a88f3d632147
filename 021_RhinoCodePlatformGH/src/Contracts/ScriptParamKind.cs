namespace RhinoCodePlatform.GH;

/// <summary> What a script parameter's values are taken as. </summary>
public enum ScriptParamKind
{
  Default,
  Regular,
  Generic,
  File,
  FilePath,
  PathString,
}
