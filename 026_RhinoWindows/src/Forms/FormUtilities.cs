using System.Windows.Forms;

namespace RhinoWindows.Forms
{
  public static class FormUtilities
  {
    /// <summary>
    /// Gives a form the host's normal font before its designer code runs, so controls that do not
    /// set their own font inherit it.
    /// </summary>
    public static void Initialize(Form form)
    {
      form.Font = Rhino.UI.Fonts.NormalFont;
    }
  }
}
