/*
 * Carries whether dropped scripts are added after the active one.
 */
using RhinoCodeEditor.Themes;

namespace RhinoCodeEditor.Editor.Commands;

readonly struct CodeOpenDroppedArgs(bool addAfterActive)
{
    public bool AddAfterActive { get; } = addAfterActive;
}
