/*
 * Tree row for one diagnostic, keeping the image in value slot 0 and the title in slot 1 for the
 * ImageTextCell column.
 */
using Rhino.Runtime.Code.Diagnostics;

namespace RhinoCodeEditor.Editor.Panels.Consoles;

internal class MessageTrayItem : TreeGridItem
{
  public Image Image
  {
    get => Values[0] as Image;
    set => Values[0] = value;
  }

  public string Title
  {
    get => Values[1] as string;
    set => Values[1] = value;
  }

  public Diagnostic Diagnostic { get; }

  public MessageTrayItem(Diagnostic diag)
  {
    Values = new object[2];
    // With a reference, the position is appended, as in "Msg (Id) Position"; without one, the
    // title is just "Msg (Id)".
    Title = diag.HasReference ?
      $"{diag.Message} ({diag.Id}) {diag.Reference.Position}"
      : diag.Message + " (" + diag.Id + ")";
    Diagnostic = diag;
  }
}
