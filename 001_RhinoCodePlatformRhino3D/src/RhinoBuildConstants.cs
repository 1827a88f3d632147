/*
 * Compile-time build constants: version strings and numbers, build time parts, release and license
 * flags, a registry path built from the major version, and license ids, where the current and
 * previous entries alias the version 9 and version 8 commercial ids.
 */
using System;

internal static class RhinoBuildConstants
{
    /// <summary>
    /// The string and integer version constants below are separate literals, so nothing keeps them
    /// in step with each other automatically.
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
    /// Built from the major version, for example 9 gives "Software\TelteRa\Rhinoceros\9.0".
    /// </summary>
    public static string RegistryRoot { get { return $"Software\\TelteRa\\Rhinoceros\\{MAJOR_VERSION}.0"; } }

    public static readonly Guid LICENSE_GUID_V7_COMMERCIAL = new Guid("59FF75C9-9C71-4EF8-A290-6B590F3FC63A");
    public static readonly Guid LICENSE_GUID_V8_COMMERCIAL = new Guid("868C63F5-3760-4A45-8600-5399CC57B47C");
    public static readonly Guid LICENSE_GUID_V9_COMMERCIAL = new Guid("953A29B7-895D-4389-9374-F5106F10D17D");
    public static readonly Guid LICENSE_GUID_V6_WIP = new Guid("06BB1079-5A56-47A1-AD6D-0B45183D894B");

    /// <summary>
    /// These are aliases rather than new ids, so moving to another version means repointing these
    /// two fields.
    /// </summary>
    public static readonly Guid LICENSE_GUID_THIS_VERSION = LICENSE_GUID_V9_COMMERCIAL;
    public static readonly Guid LICENSE_GUID_PREV_VERSION = LICENSE_GUID_V8_COMMERCIAL;
}
