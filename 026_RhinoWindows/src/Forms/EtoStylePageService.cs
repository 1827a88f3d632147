namespace RhinoWindows.Forms
{
  /// <summary>
  /// The Eto page styling service the locator hands out.
  /// </summary>
  public class EtoStylePageService
  {
  }
}
