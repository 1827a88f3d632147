namespace RhinoCodePlatform.GH1.Exceptions;

/// <summary> A script parameter saved in a form older than the one this version reads. </summary>
public class InvalidScriptParameterVersion : Exception
{
  public InvalidScriptParameterVersion(string message) : base(message) { }
}

/// <summary> A script component saved in a form older than the one this version reads. </summary>
public class InvalidScriptComponentVersion : Exception
{
  public InvalidScriptComponentVersion(string message) : base(message) { }
}
