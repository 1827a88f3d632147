namespace RhinoWindows.Forms
{
  /// <summary>
  /// The dialog service the locator hands out.
  /// </summary>
  public class DialogServices
  {
  }
}
