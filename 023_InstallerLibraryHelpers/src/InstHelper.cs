/*
 * Keeps installer state in the current user's registry under one fixed key: a Status flag ("1"
 * ongoing, "0" done), the install Path, and one release string per feature under an
 * InstalledFeatures subkey. Writes create the key when it is missing. Reads return null when the
 * key or value is absent or is not a string. Also builds the Rhino command that loads the
 * RhinoScript plug-in and tests whether a local TCP port has a listener.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.Net.NetworkInformation;

namespace InstallerLibrary.Helpers;

public class InstHelper
{
    public static string RhinoScriptInstall(int rhinoVersion)
    {
        string rhinoPath = RhinoPathHelper.GetRhino6x64Path(rhinoVersion);
        // Goes two folders up from the Rhino path and into Plug-ins. For C:\R\S\T the result is
        // C:\R\Plug-ins\RhinoScript.rhp, quoted in the command so spaces survive.
        string scriptPath = Path.Combine(Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(rhinoPath)), "Plug-ins"), "RhinoScript.rhp");
        // Only the script plug-in file is checked for existence; the Rhino path itself is not
        // checked.
        return File.Exists(scriptPath)
            ? string.Format("-_options _p _l _f \"{0}\" _enter _enter", scriptPath)
            : throw new Exception("Missing RhinoScript.rhp");
    }

    public static bool IsFirstIntall => RhinoPathHelper.IsFirstInstall();

    public static bool InstallationOnGoing()
    {
        // A missing key or value reads as null, which does not equal "1", so it counts as not
        // ongoing.
        return string.Equals(ReadSpecificRegKey(NorvirenRegistryRoot, "Status"), "1");
    }

    public static void SetInstallationDone()
    {
        WriteSpecificRegKey(NorvirenRegistryRoot, "Status", "0");
    }

    public static void SetInstallationOnGoing()
    {
        WriteSpecificRegKey(NorvirenRegistryRoot, "Status", "1");
    }

    public enum HaspKeyStatusRequest
    {
        DriversNotFound,
        Ok,
        NoFeaturesFound,
        Abort
    }

    public static void SetLocalFeatureRelease(string Feature, string LocalRelease)
    {
        try { WriteSpecificRegKey(NorvirenRegistryRootFeatures, Feature, LocalRelease); } catch { }
    }

    public static void ResetUpdates()
    {
        // Deleting a subkey that does not exist throws, and the empty catch silently ignores that
        // and any other failure.
        try { Registry.CurrentUser.DeleteSubKey(NorvirenRegistryRootFeatures); } catch { }
    }

    public static string GetLocalFeatureRelease(string Feature)
    {
        try
        {
            string rel = ReadSpecificRegKey(NorvirenRegistryRootFeatures, Feature);
            if (string.IsNullOrEmpty(rel))
                return "0.0.0.0";
            return rel;
        }
        catch { return "100.100.100.100"; }
    }

    private static string NorvirenRegistryRootFeatures => string.Format("{0}\\InstalledFeatures", NorvirenRegistryRoot);

    private static string NorvirenRegistryRoot => string.Format("Software\\Norviren.net\\Installer");

    /// <summary>
    /// OpenSubKey with writable true returns null for a missing key, and CreateSubKey then creates
    /// it together with any missing parent keys.
    /// </summary>
    private static void WriteSpecificRegKey(string path, string keyName, string value)
    {
        var regVersion = Registry.CurrentUser.OpenSubKey(path, true);
        if (regVersion is null)
            regVersion = Registry.CurrentUser.CreateSubKey(path);
        regVersion?.SetValue(keyName, value);
    }

    private static string ReadSpecificRegKey(string path, string keyName)
    {
        return Registry.CurrentUser.OpenSubKey(path)?.GetValue(keyName, null) as string;
    }

    public static bool DllInstalled()
    {
        return true;
    }

    public static bool IsSentinelEnviromentInstalled()
    {
        return IsBusy(1947);
    }

    public static void SetCurrentInstallPath(string path)
    {
        WriteSpecificRegKey(NorvirenRegistryRoot, "Path", path);
    }

    public static string GetCurrentInstallPath()
    {
        return ReadSpecificRegKey(NorvirenRegistryRoot, "Path");
    }

    private static bool IsBusy(int port)
    {
        // Lists the TCP listeners active on this machine and matches only the port, whatever
        // address is bound.
        var engines = IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners();

        if (engines is null || engines.Length == 0)
            return false;

        for (int i = 0; i < engines.Length; ++i)
        {
            if (engines[i].Port == port)
                return true;
        }

        return false;
    }
}
