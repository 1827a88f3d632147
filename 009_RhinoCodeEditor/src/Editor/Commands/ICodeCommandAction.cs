/*
 * Undoable editor action tied to one code through that code's Guid.
 */
namespace RhinoCodeEditor.Editor.Commands;

interface ICodeCommandAction : ICommandAction
{
  Guid CodeId { get; }
}
