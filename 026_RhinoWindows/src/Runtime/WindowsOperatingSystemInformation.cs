namespace RhinoWindows.Runtime
{
  /// <summary>
  /// The operating-system information service the locator hands out.
  /// </summary>
  public class WindowsOperatingSystemInformation
  {
  }
}
