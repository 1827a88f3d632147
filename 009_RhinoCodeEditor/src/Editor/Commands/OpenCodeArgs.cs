/*
 * Arguments for opening a script: the code and whether it is added after the active one, true by
 * default.
 */
using Rhino.Runtime.Code;
using Rhino.UI;
using RhinoCodeEditor.Editor;

namespace RhinoCodeEditor.Editor.Commands;

readonly struct CodeOpenArgs(ICode code, bool addAfterActive = true)
{
    public ICode Code { get; } = code;
    public bool AddAfterActive { get; } = addAfterActive;
}
