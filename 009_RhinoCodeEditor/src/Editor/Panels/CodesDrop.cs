using RhinoCodeEditor.Editor.Controls;

namespace RhinoCodeEditor.Editor.Panels;

/// <summary>
/// Stands where the codes panel goes while no code is open.
/// </summary>
internal sealed class CodesDrop : EditorPanel
{
    public CodesDrop(RCE rce)
    {
    }
}
