// Stands in for Eto's WPF rich text handler: the WPF rich text box behind an Eto RichTextArea.
namespace Eto.Wpf.Forms.Controls
{
  public class RichTextAreaHandler
  {
    public System.Windows.Controls.RichTextBox Control { get; set; }
  }
}
