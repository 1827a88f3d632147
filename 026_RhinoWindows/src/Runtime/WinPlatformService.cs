namespace RhinoWindows.Runtime
{
  /// <summary>
  /// The Windows platform's services to the host SDK.
  /// </summary>
  class WinPlatformService : Rhino.UI.Runtime.IPlatformService, Rhino.UI.Runtime.IPlatformServiceExtension
  {
  }
}
