/*
 * Version, build-time and license constants. RegistryRoot builds its key from MAJOR_VERSION, and
 * the this-version and previous-version license GUIDs alias two of the three listed.
 */
using System;

namespace RhinoCodePlatform.Rhino3D
{
  internal static class RhinoBuildConstants
  {
    // If a major-minor version string is used, it should use a dot (".") as the separator. Should be last
    // item in sortable roll up string.
    public const string VERSION_STRING = "8.10.24228.13002";
    /// <summary>
    /// MAJOR_MINOR_VERSION_STRING, MAJOR_VERSION_STRING and the int version constants repeat parts
    /// of VERSION_STRING. Nothing here derives one from another, so they must change together.
    /// </summary>
    public const string MAJOR_MINOR_VERSION_STRING = "8.10";

    public const string MAJOR_VERSION_STRING = "8";       //  Ex :  5

    public const int MAJOR_VERSION = 8;   // ex 5
    public const int MINOR_VERSION = 10;  // ex 0

    public const int YEAR         = 2024;  // 4 digit year.
    public const int MONTH        =  8;  // 1-12.
    public const int DAY_OF_MONTH = 15;  // 1-31.
    public const int HOUR         = 13;  // 0-23.
    public const int MINUTE       =  0;  // 0-59.

    public const bool PRE_RELEASE = false;
    public const bool USE_COMMERCIAL_LICENSE = true;

    public const string GoogleAnalyticsRhinoTrackingID = "<google-analytics-tracking-id>";

    /// <summary>
    /// Built on each access; with MAJOR_VERSION 8 the last path segment is "8.0".
    /// </summary>
    public static string RegistryRoot { get { return string.Format(@"Software\TelteRa\Rhinoceros\{0}.0", MAJOR_VERSION); } }

    public static readonly Guid LICENSE_GUID_V7_COMMERCIAL = new Guid("59FF75C9-9C71-4EF8-A290-6B590F3FC63A");
    public static readonly Guid LICENSE_GUID_V8_COMMERCIAL = new Guid("868C63F5-3760-4A45-8600-5399CC57B47C");
    public static readonly Guid LICENSE_GUID_V6_WIP = new Guid("06BB1079-5A56-47A1-AD6D-0B45183D894B");

    /// <summary>
    /// Aliases the V8 commercial GUID; the previous-version field below aliases the V7 one.
    /// </summary>
    public static readonly Guid LICENSE_GUID_THIS_VERSION = LICENSE_GUID_V8_COMMERCIAL;

    public static readonly Guid LICENSE_GUID_PREV_VERSION = LICENSE_GUID_V7_COMMERCIAL;
  }
}
