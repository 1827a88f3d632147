namespace RhinoCodeEditor.Editor;

/// <summary>
/// What an editor embedded in a host window offers; IOptions hands it out and no caller reads a
/// member of it yet.
/// </summary>
sealed class EmbeddedOptions
{
}
