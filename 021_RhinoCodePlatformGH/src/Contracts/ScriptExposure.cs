namespace RhinoCodePlatform.GH;

/// <summary> Where a script component shows in the node editor's toolbar; <see cref="excluded"/> scripts are left out of a built plug-in. </summary>
public enum ScriptExposure
{
  primary,
  secondary,
  tertiary,
  quarternary,
  hidden,
  obscure,
  excluded,
}
