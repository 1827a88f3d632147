/*
 * Calls installer helpers in turn and prints each result: version comparisons, feature file name
 * checks, a licence key check, then installer state kept in the current user's registry and the
 * host's installed versions. The registry steps change stored values, so their order matters,
 * because each print reads what the setters before it wrote. Running it therefore leaves the
 * installer status, feature release and install path changed.
 */
using System;
using InstallerLibrary.Helpers;
using InstallerLibrary.Helpers.Classes;

namespace InstallerHelpers
{
    /// <summary>
    /// Calls the main installer helpers and prints what they return
    /// </summary>
    internal class Program
    {
        static void Main(string[] args)
        {
            // Versions: the second one must be higher
            Console.WriteLine("VersionIsGreater(1.2.3, 1.3.0)     = {0}", MiscHelper.VersionIsGreater("1.2.3", "1.3.0"));
            Console.WriteLine("VersionIsGreater(1.2-beta, 1.2)    = {0}", MiscHelper.VersionIsGreater("1.2-beta", "1.2"));
            // The two versions have different numbers of parts, two against three.
            Console.WriteLine("VersionIsGreater(1.2, 1.2.1)       = {0}", MiscHelper.VersionIsGreater("1.2", "1.2.1"));
            try
            {
                // Its result is not printed, and only a MethodException from it is reported, with
                // newlines in the message replaced by " | " to keep one console line.
                MiscHelper.VersionIsGreater("12", "1.2");
            }
            catch (MethodException ex)
            {
                Console.WriteLine("VersionIsGreater(12, 1.2) throws {0}: {1}", ex.GetType().Name, ex.Message.Replace("\n", " | "));
            }

            // Feature files
            Console.WriteLine("FeatureFile(F285.rhp)              = {0}", S3DInstallHelper.FeatureFile("F285.rhp"));
            // These two names differ only in the number of version parts, four against two.
            Console.WriteLine("CheckName(F285.1.2.3.4.rhp)        = {0}", S3DInstallHelper.CheckName("F285.1.2.3.4.rhp"));
            Console.WriteLine("CheckName(F285.1.2.rhp)            = {0}", S3DInstallHelper.CheckName("F285.1.2.rhp"));
            // Built from a full dotted plug-in file name, and then printed by its Id and by its
            // ToString text.
            var plugin = new S3DPlugin("Norviren.PlugIns.F285.Shrink_Tool_rhino6_x64.rhp");
            Console.WriteLine("S3DPlugin(...F285.Shrink_Tool...)  = Id {0}, \"{1}\"", plugin.Id, plugin);

            // Licence: the HASP key
            Console.WriteLine("CheckKey()                         = {0}", S3DInstallHelper.CheckKey());

            // Installer status and feature releases in the registry (HKCU)
            InstHelper.SetInstallationOnGoing();
            Console.WriteLine("InstallationOnGoing() after start  = {0}", InstHelper.InstallationOnGoing());
            InstHelper.SetLocalFeatureRelease("F285", "1.0.2.0");
            Console.WriteLine("CurrentLocalVersion(F285)          = {0}", S3DInstallHelper.CurrentLocalVersion(new S3DExtFeature { Id = 285 }));
            Console.WriteLine("IsFirstIntall                      = {0}", InstHelper.IsFirstIntall);
            // The false argument means a missing Path value is no error, so the next call always
            // runs with no install path stored.
            using (var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\Norviren.net\Installer"))
                key.DeleteValue("Path", false);
            Console.WriteLine("GetRhiExecPath() with no path      = {0}", RhinoPathHelper.GetRhiExecPath());
            // With a path now stored, the second call can be compared with the first.
            InstHelper.SetCurrentInstallPath("/opt/norviren");
            Console.WriteLine("GetRhiExecPath()                   = {0}", RhinoPathHelper.GetRhiExecPath());
            // The same query after ResetUpdates shows whether the stored release was cleared.
            InstHelper.ResetUpdates();
            Console.WriteLine("CurrentLocalVersion(F285) reset    = {0}", S3DInstallHelper.CurrentLocalVersion(new S3DExtFeature { Id = 285 }));
            InstHelper.SetInstallationDone();
            Console.WriteLine("InstallationOnGoing() after done   = {0}", InstHelper.InstallationOnGoing());

            // The CAD host's installs (HKLM)
            Console.WriteLine("GetRhinoVersions()                 = [{0}]", string.Join(", ", RhinoPathHelper.GetRhinoVersions()));
            // Prints "(none)" when GetRhinoPath returns null for version 7.
            Console.WriteLine("GetRhinoPath(7)                    = {0}", S3DInstallHelper.GetRhinoPath(7) ?? "(none)");
        }
    }
}
