/// <summary>
/// Compile-time build constants: the full version string with its major and minor parts, build
/// timestamp fields, pre-release and commercial-license flags, and a tracking identifier.
/// RegistryRoot formats a registry key path with the major version 9 baked into the format
/// argument. The license GUID fields include aliases, where THIS_VERSION points to the V9
/// commercial entry and PREV_VERSION to the V8 one.
/// </summary>
internal static class RhinoBuildConstants
{
  public const string VERSION_STRING = "9.0.25051.00306";
  public const string MAJOR_MINOR_VERSION_STRING = "9.0";
  public const string MAJOR_VERSION_STRING = "9";
  public const int MAJOR_VERSION = 9;
  public const int MINOR_VERSION = 0;
  public const int YEAR = 2025;
  public const int MONTH = 2;
  public const int DAY_OF_MONTH = 20;
  public const int HOUR = 0;
  public const int MINUTE = 30;
  public const bool PRE_RELEASE = true;
  public const bool USE_COMMERCIAL_LICENSE = false;
  public const string GoogleAnalyticsRhinoTrackingID = "<google-analytics-tracking-id>";

  public static string RegistryRoot
    => string.Format("Software\\TelteRa\\Rhinoceros\\{0}.0", 9);

  public static readonly System.Guid LICENSE_GUID_V7_COMMERCIAL = new System.Guid("59FF75C9-9C71-4EF8-A290-6B590F3FC63A");
  public static readonly System.Guid LICENSE_GUID_V8_COMMERCIAL = new System.Guid("868C63F5-3760-4A45-8600-5399CC57B47C");
  public static readonly System.Guid LICENSE_GUID_V9_COMMERCIAL = new System.Guid("953A29B7-895D-4389-9374-F5106F10D17D");
  public static readonly System.Guid LICENSE_GUID_V6_WIP = new System.Guid("06BB1079-5A56-47A1-AD6D-0B45183D894B");
  public static readonly System.Guid LICENSE_GUID_THIS_VERSION = LICENSE_GUID_V9_COMMERCIAL;
  public static readonly System.Guid LICENSE_GUID_PREV_VERSION = LICENSE_GUID_V8_COMMERCIAL;
}
