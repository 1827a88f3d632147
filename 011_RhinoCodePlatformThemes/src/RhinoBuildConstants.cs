/*
 * Holds compile-time build constants: version strings and numbers, build timestamp parts, release
 * and licensing flags, a version-scoped registry path and license identifiers.
 */
using System;

namespace RhinoCodePlatform.Themes
{
  static class RhinoBuildConstants
  {
    public const string VERSION_STRING = "9.0.25051.00306";
    public const string MAJOR_MINOR_VERSION_STRING = "9.0";
    public const string MAJOR_VERSION_STRING = "9";
    public const int MAJOR_VERSION  = 9;
    public const int MINOR_VERSION = 0;

    public const int YEAR = 2025;
    public const int MONTH = 2;
    public const int DAY_OF_MONTH = 20;
    public const int HOUR = 0;
    public const int MINUTE = 30;
    public const bool PRE_RELEASE = true;

    public const bool USE_COMMERCIAL_LICENSE = false;    

    // do not change.
    public const string GoogleAnalyticsRhinoTrackingID = "UA-000000-0";

    static public string RegistryRoot
    {
      // Built on each access from MAJOR_MINOR_VERSION_STRING, so the key path follows that
      // constant; the doubled backslashes escape single separators.
      get { return "Software\\TelteRa\\Rhinoceros\\" + MAJOR_MINOR_VERSION_STRING; }
    }

    public static readonly Guid LICENSE_GUID_V7_COMMERCIAL = new Guid("59ff75c9-9c71-4ef8-a290-6b590f3fc63a");
    public static readonly Guid LICENSE_GUID_V8_COMMERCIAL = new Guid("868c63f5-3760-4a45-8600-5399cc57b47c");
    public static readonly Guid LICENSE_GUID_V9_COMMERCIAL = new Guid("953a29b7-895d-4389-9374-f5106f10d17d");
    public static readonly Guid LICENSE_GUID_V6_WIP =  new Guid("06bb1079-5a56-47a1-ad6d-0b45183d894b");
      /// <summary>
      /// Guid values cannot be const, so these aliases are static readonly and take the commercial
      /// entries above when the type initializes.
      /// </summary>
      public static readonly Guid LICENSE_GUID_THIS_VERSION = LICENSE_GUID_V9_COMMERCIAL;
      public static readonly Guid LICENSE_GUID_PREV_VERSION = LICENSE_GUID_V8_COMMERCIAL;
  }
}
