namespace RhinoCodePlatform.Rhino3D.Languages.GH1.Attributes;

/// <summary>
/// Hears the progress a script component shows on its canvas attributes.
/// </summary>
public delegate void GH_ScriptComponentAttributesHandler(object sender, float progress, string message);

/// <summary>
/// Hears the progress a component captured in a contextual document shows, with its instance id.
/// </summary>
public delegate void GH_ScriptComponentAttributes_ContextualHandler(object sender, System.Guid id, float progress, string message);
