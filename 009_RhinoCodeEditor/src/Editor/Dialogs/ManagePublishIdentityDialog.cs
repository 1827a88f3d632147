/*
 * Dialog for managing authors: a fixed-width list of identities sits beside a placeholder panel
 * that stretches to fill the remaining width.
 */
namespace RhinoCodeEditor.Editor.Dialogs;

internal class ManagePublishIdentityDialog : BaseRCEDialog
{
  readonly ListBox _identitySelector = new() { Width = 200 };

  public ManagePublishIdentityDialog(RCE rce) : base(rce)
  {
    Title = "Manage Authors";
    // A height of -1 leaves the height to the layout while the width stays fixed at 650.
    Size = new(650, -1);

    Content = new TableLayout()
    {
      Style = "rhinocode.dialogs.tableContent",
      Rows = {
        new TableRow { ScaleHeight = true, Cells = {
          _identitySelector,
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
