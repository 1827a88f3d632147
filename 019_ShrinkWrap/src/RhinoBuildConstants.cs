/*
 * Holds compile-time build constants: version strings and numbers, build timestamp fields, release
 * and licensing flags, a registry root path and license GUIDs for several product versions.
 */
using System;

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

  public const string GoogleAnalyticsRhinoTrackingID = "UA-XXXXXX-XX";

  /// <summary>
  /// Rebuilt from MAJOR_VERSION on every read; with MAJOR_VERSION 9 the path ends in the segment
  /// "9.0".
  /// </summary>
  public static string RegistryRoot => $"Software\\TelteRa\\Rhinoceros\\{MAJOR_VERSION}.0";

  /// <summary>
  /// These are static readonly fields rather than const because C# does not allow a Guid to be a
  /// constant.
  /// </summary>
  public static readonly Guid LICENSE_GUID_V7_COMMERCIAL =
    new Guid(0x59FF75C9, 0x9C71, 0x4EF8, 0xA2, 0x90, 0x6B, 0x59, 0x0F, 0x3F, 0xC6, 0x3A);

  public static readonly Guid LICENSE_GUID_V8_COMMERCIAL =
    new Guid(0x868C63F5, 0x3760, 0x4A45, 0x86, 0x00, 0x53, 0x99, 0xCC, 0x57, 0xB4, 0x7C);

  public static readonly Guid LICENSE_GUID_V9_COMMERCIAL =
    new Guid(0x953A29B7, 0x895D, 0x4389, 0x93, 0x74, 0xF5, 0x10, 0x6F, 0x10, 0xD1, 0x7D);

  public static readonly Guid LICENSE_GUID_V6_WIP =
    new Guid(0x06BB1079, 0x5A56, 0x47A1, 0xAD, 0x6D, 0x0B, 0x45, 0x18, 0x3D, 0x89, 0x4B);

  /// <summary>
  /// These two fields only alias existing entries: THIS equals the V9 commercial GUID and PREV
  /// equals the V8 one.
  /// </summary>
  public static readonly Guid LICENSE_GUID_THIS_VERSION = LICENSE_GUID_V9_COMMERCIAL;
  public static readonly Guid LICENSE_GUID_PREV_VERSION = LICENSE_GUID_V8_COMMERCIAL;
}
