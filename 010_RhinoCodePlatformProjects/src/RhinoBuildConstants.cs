/*
 * Build identity constants: full and short version strings, numeric version parts, build timestamp
 * fields, pre-release and commercial-license flags, license GUIDs, and a registry root path.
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
    public static readonly Guid LICENSE_GUID_V7_COMMERCIAL = new("59FF75C9-9C71-4EF8-A290-6B590F3FC63A");
    public static readonly Guid LICENSE_GUID_V8_COMMERCIAL = new("868C63F5-3760-4A45-8600-5399CC57B47C");
    public static readonly Guid LICENSE_GUID_V9_COMMERCIAL = new("953A29B7-895D-4389-9374-F5106F10D17D");
    public static readonly Guid LICENSE_GUID_V6_WIP = new("06BB1079-5A56-47A1-AD6D-0B45183D894B");
    /// <summary>
    /// Aliases that select the commercial license GUIDs of the current and previous major versions.
    /// </summary>
    public static readonly Guid LICENSE_GUID_THIS_VERSION = LICENSE_GUID_V9_COMMERCIAL;
    public static readonly Guid LICENSE_GUID_PREV_VERSION = LICENSE_GUID_V8_COMMERCIAL;
    /// <summary>
    /// Built on each read from MAJOR_VERSION, so the last key segment is "9.0"; the doubled
    /// backslashes are escaped registry separators.
    /// </summary>
    public static string RegistryRoot => $"Software\\TelteRa\\Rhinoceros\\{MAJOR_VERSION}.0";
    public const string GoogleAnalyticsRhinoTrackingID = "UA-000000-0";
}
