/*
 * Handler types for a change of editor configs and for running a group within a workspace.
 */
namespace RhinoCodeEditor.Editor;

delegate void EditorConfigsChangedHandler();
delegate void EditorGroupExecuteHandler(Guid groupId, Guid workspaceId);
