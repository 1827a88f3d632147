namespace RhinoWindows.WindowsLocalization
{
  /// <summary>
  /// The platform's localization service, handed out by the service locator.
  /// </summary>
  public class LocalizationUtils
  {
    public string LocalizeString(string english, int contextId)
    {
      return Rhino.UI.Localization.LocalizeString(english, contextId);
    }

    public void LocalizeForm(System.Windows.Forms.Control control)
    {
      control.LocalizeForm();
    }
  }
}
