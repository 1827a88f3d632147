using System;

/// <summary>
/// Summary description for RhinoBuildConstants.
/// </summary>
internal static class RhinoBuildConstants
{
  /// <summary>
  /// The major and minor parts must match MAJOR_MINOR_VERSION_STRING, MAJOR_VERSION and
  /// MINOR_VERSION, since nothing here derives one from another.
  /// </summary>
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
  public const string GoogleAnalyticsRhinoTrackingID = "UA-XXXXXX-XX";

  /// <summary>
  /// Built from MAJOR_VERSION on each read, so every major version keeps its own key. With
  /// MAJOR_VERSION 9 this gives "Software\TelteRa\Rhinoceros\9.0".
  /// </summary>
  public static string RegistryRoot
  {
    get { return string.Format("Software\\TelteRa\\Rhinoceros\\{0}.0", MAJOR_VERSION); }
  }

  /// <summary>
  /// These are readonly fields, not const, because a Guid cannot be a compile-time constant.
  /// </summary>
  static public readonly Guid LICENSE_GUID_V7_COMMERCIAL = new Guid("59FF75C9-9C71-4EF8-A290-6B590F3FC63A");
  static public readonly Guid LICENSE_GUID_V8_COMMERCIAL = new Guid("868C63F5-3760-4A45-8600-5399CC57B47C");
  static public readonly Guid LICENSE_GUID_V9_COMMERCIAL = new Guid("953A29B7-895D-4389-9374-F5106F10D17D");
  static public readonly Guid LICENSE_GUID_V6_WIP = new Guid("06BB1079-5A56-47A1-AD6D-0B45183D894B");

  /// <summary>
  /// License ID for this version
  /// </summary>
  static public readonly Guid LICENSE_GUID_THIS_VERSION = LICENSE_GUID_V9_COMMERCIAL;

  /// <summary>
  /// License ID for previous version builds
  /// </summary>
  static public readonly Guid LICENSE_GUID_PREV_VERSION = LICENSE_GUID_V8_COMMERCIAL;
}
