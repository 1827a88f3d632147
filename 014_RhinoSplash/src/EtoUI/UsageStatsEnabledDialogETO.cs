/*
 * Builds a Rhino command dialog whose content is one padded table row: an icon loaded from an
 * embedded resource, then a greeting label.
 */
using Eto.Forms;
using Eto.Drawing;

using Rhino;
using Rhino.UI;
using Rhino.UI.Forms;

namespace RhinoSplash.EtoUI
{
  public class UsageStatsEnabledDialogETO : CommandDialog
  {
    public UsageStatsEnabledDialogETO()
    {
      // The resource name must match an embedded manifest resource in the assembly that defines
      // the dialog's runtime type.
      var statistics = Icon.FromResource("RhinoSplash.Resources.statistics@3x.png", this.GetType().Assembly);

      var layout = new TableLayout();
      layout.Padding = new Padding(10, 10);
      // Passing false keeps each cell at its natural width instead of stretching it.
      layout.Rows.Add(new TableRow(
        new TableCell(statistics, false),
        new TableCell(new Label(){ Text = "Howdy!" }, false)
        ));

      Content = layout;
    }
  }
}
