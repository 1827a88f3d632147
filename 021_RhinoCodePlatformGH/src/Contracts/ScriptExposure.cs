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
  // The names the editable project model and its edit panels use (part 001).
  Primary = primary,
  Secondary = secondary,
  Level1 = primary,
  Level2 = secondary,
  Level3 = tertiary,
  Level4 = quarternary,
  Deleted = excluded,
  Excluded = excluded,
  Legacy,
}
