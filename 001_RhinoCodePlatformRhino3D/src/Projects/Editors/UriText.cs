using System;

namespace RhinoCodePlatform.Rhino3D.Projects.Editors;

/// <summary>
/// The runtime's text-to-uri conversion for the edit panels, which import the runtime's storage
/// namespace for it; a global import of the runtime's text namespace would clash with the
/// identity namespace's conversion that the storage sites import.
/// </summary>
static class UriText
{
  public static Uri ToUri(this string text) => Rhino.Runtime.Code.Text.TextExtensions.ToUri(text);
}
