namespace RhinoCodePlatform.GH;

/// <summary> Implemented by script objects and their canvas attributes that show a progress bar. </summary>
public interface IScriptAttribute
{
  /// <summary> Shows the progress (0 to 1) with a message; returns true when the display changed. </summary>
  bool ShowProgress(float progress, string message);
}
