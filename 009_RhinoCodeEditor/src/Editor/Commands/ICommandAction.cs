/*
 * Identified editor action that can undo and redo itself asynchronously against an RCE.
 */
namespace RhinoCodeEditor.Editor.Commands;

interface ICommandAction
{
  ActionIdentity Id { get; }

  Task Undo(RCE rce);

  Task Redo(RCE rce);
}
