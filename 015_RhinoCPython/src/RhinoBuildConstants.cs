/// <summary>
/// Holds compile-time build constants for this Rhino build. These are the version string and its
/// numeric parts, the build date and time, and flags for pre-release and licensing. The other
/// values are a tracking ID, a set of licence GUIDs and a registry path. RegistryRoot is computed
/// on each read from MAJOR_VERSION, so a major version of 8 ends the path in "\8.0". The "this" and
/// "previous" licence GUIDs alias the two commercial GUIDs declared above them.
/// </summary>
internal static class RhinoBuildConstants
{
	public const string VERSION_STRING = "8.0.23164.14306";
	public const string MAJOR_MINOR_VERSION_STRING = "8.0";
	public const string MAJOR_VERSION_STRING = "8";
	public const int MAJOR_VERSION = 8;
	public const int MINOR_VERSION = 0;
	public const int YEAR = 2023;
	public const int MONTH = 6;
	public const int DAY_OF_MONTH = 13;
	public const int HOUR = 14;
	public const int MINUTE = 30;
	public const bool PRE_RELEASE = true;
	public const bool USE_COMMERCIAL_LICENSE = false;

	public const string GoogleAnalyticsRhinoTrackingID = "UA-000000-00";

	public static string RegistryRoot => $@"Software\TelteRa\Rhinoceros\{MAJOR_VERSION}.0";

	public static readonly System.Guid LICENSE_GUID_V7_COMMERCIAL = new System.Guid( "59FF75C9-9C71-4EF8-A290-6B590F3FC63A" );

	public static readonly System.Guid LICENSE_GUID_V8_COMMERCIAL = new System.Guid( "868C63F5-3760-4A45-8600-5399CC57B47C" );
	public static readonly System.Guid LICENSE_GUID_V6_WIP = new System.Guid( "06BB1079-5A56-47A1-AD6D-0B45183D894B" );

	public static readonly System.Guid LICENSE_GUID_THIS_VERSION = LICENSE_GUID_V8_COMMERCIAL;
	public static readonly System.Guid LICENSE_GUID_PREV_VERSION = LICENSE_GUID_V7_COMMERCIAL;

}
