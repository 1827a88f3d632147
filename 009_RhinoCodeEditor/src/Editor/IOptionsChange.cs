/*
 * Options change with its id and flags for overall, editing, editor and layout option changes.
 */
namespace RhinoCodeEditor.Editor;

interface IOptionsChange : IPropertyChange<OptionsScope>
{
  Guid Id { get; }
  bool OptionsChanged { get; }
  bool EditingOptionsChanged { get; }
  bool EditorOptionsChanged { get; }
  bool LayoutOptionsChanged { get; }
}
