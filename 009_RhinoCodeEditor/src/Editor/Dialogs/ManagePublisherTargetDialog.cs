/*
 * Dialog that lists every publish target from all registered code platforms in a fixed-width list,
 * next to a placeholder panel that fills the rest of the width.
 */
namespace RhinoCodeEditor.Editor.Dialogs;

internal class ManagePublisherTargetDialog : BaseRCEDialog
{
  readonly ListBox _targetSelector = new() { Width = 200 };

  public ManagePublisherTargetDialog(RCE rce) : base(rce)
  { 
    Title = "Manage Publish Targets";
    Size = new(650, -1);

    // Titles are added platform by platform in enumeration order, so a title found on two
    // platforms appears twice.
    foreach (var p in Rhino.Runtime.Code.RhinoCode.Platforms)
    {
      foreach (var target in p.PublishTargets)
        _targetSelector.Items.Add(target.Title);
    }

    Content = new TableLayout()
    {
      Style = "rhinocode.dialogs.tableContent",
      Rows = {
        new TableRow { ScaleHeight = true, Cells = {
          _targetSelector,
          new TableCell { ScaleWidth = true, Control = new TableLayout {
            Style = "rhinocode.dialogs.tableLayout",
            Rows = {
              new Panel { BackgroundColor = Eto.Drawing.Colors.AliceBlue, Height = 300 }
            }
          }}}}
      }
    };
  }
}
