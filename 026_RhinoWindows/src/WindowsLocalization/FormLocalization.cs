using System.Windows.Forms;

namespace RhinoWindows.WindowsLocalization
{
  public static class FormLocalization
  {
    /// <summary>
    /// Localizes the text of the form or control and of every control it holds, through the host's
    /// localization; empty texts are left alone.
    /// </summary>
    public static void LocalizeForm(this Control control)
    {
      if (!string.IsNullOrEmpty(control.Text))
        control.Text = Rhino.UI.Localization.LocalizeString(control.Text, 0);
      foreach (Control child in control.Controls)
        child.LocalizeForm();
    }
  }
}
