namespace RhinoCodePlatform.Projects.UI;

/// <summary>
/// Returns the text to show for an English text and its context id.
/// </summary>
public delegate string LocalizeString(string english, int contextId);
