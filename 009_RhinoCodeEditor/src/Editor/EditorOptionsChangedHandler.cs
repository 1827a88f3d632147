/*
 * Parameterless handler type raised when editor options change.
 */
namespace RhinoCodeEditor.Editor;

delegate void EditorOptionsChangedHandler();
