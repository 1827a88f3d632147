namespace RhinoCodeEditor.Controls;

/// <summary>
/// An edit context that shows its code either as text to edit or as a rendered preview.
/// </summary>
interface IEditContextPreview
{
  bool IsEditing { get; }

  void Edit();

  void Preview();
}
