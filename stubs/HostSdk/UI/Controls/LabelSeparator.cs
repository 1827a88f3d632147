// Stands in for the host SDK's Rhino.UI.Controls.LabelSeparator: a line dividing groups of a dialog (an empty Eto label).
namespace Rhino.UI.Controls
{
  public class LabelSeparator : Eto.Forms.Label
  {
    /// <summary>The line's colour.</summary>
    public Eto.Drawing.Color Color { get; set; }
  }
}
