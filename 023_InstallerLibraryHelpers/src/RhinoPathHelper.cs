/*
 * Reads the Windows registry and file system to support plug-in installation. It detects running
 * processes whose names match, finds installed versions and their executables under the 64-bit
 * local-machine Install keys, and lists plug-ins by reading the local-machine and current-user
 * registry views. It also lists app-data packages and plug-in folders and extracts embedded
 * resources. CleanPlugin removes a plug-in by deleting its folders through DeleteFolder and
 * ClearReadOnly, then its UI files through RemoveRuiFiles, and last its registry key. The static
 * Caller must be assigned before GetInstallers or RemoveCurrentInstaller run, because both read
 * it.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;

namespace InstallerLibrary.Helpers
{
    public class RhinoPathHelper
    {
        static bool HaspCheck;
        public static void HASP_Check()
        {
            HaspCheck = true;
        }

        /// <summary>
        /// Check Rhino instance and throw an exception
        /// </summary>
        public static void CheckRhinoOpen()
        {
            // The check runs again after each OK, so the dialog keeps coming back until no
            // matching process is left. Cancel throws, which ends the caller's installation flow.
            while (CheckRhinoProcess())
            {
                if (MessageBox.Show("Please, close all Rhinoceros instance before to continue.", "Norviren.net", MessageBoxButtons.OKCancel, MessageBoxIcon.Error) == DialogResult.Cancel)
                    throw new Exception("Installation aborted");
            }
        }
        /// <summary>
        /// Check Rhino Processes
        /// </summary>
        /// <returns></returns>
        static bool CheckRhinoProcess()
        {
            foreach (Process p in Process.GetProcesses())
            {
                // string.Contains is an ordinal, case-sensitive substring test, so any process
                // whose name includes this text counts, not only the main executable.
                if (p.ProcessName.Contains("Rhino"))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Holds the assembly whose manifest resource names and full name GetInstallers and
        /// RemoveCurrentInstaller use. It starts as null, so both of those throw until a caller
        /// assigns it.
        /// </summary>
        public static Assembly Caller { get; set; } = null;
        /// <summary>
        /// Get Rhinoceros executable path for the given version
        /// </summary>
        public static string GetRhino6x64Path(int rhinoVersion)
        {
            // For version 7 this builds the RhinoRegistryRoot(7) path, ending in the "7.0" subkey,
            // with "\Install" appended. SearchSpecificRegKey then reads that key from the 64-bit
            // local-machine view.
            string path = string.Format("{0}\\Install",RhinoRegistryRoot(rhinoVersion));

            // Null when the key is missing or when it has neither InstallPath nor executable.x64.
            string val = SearchSpecificRegKey(path);

            return val;
        }

        /// <summary>
        /// Gets the current install path
        /// </summary>
        /// <returns>if the path is empty, returns ProgramFiles\Norviren.net</returns>
        public static string GetRhiExecPath()
        {
            // An empty or null install path falls back to ProgramFiles\Norviren.net.
            string rhino_path = InstHelper.GetCurrentInstallPath();

            if (string.IsNullOrEmpty(rhino_path))
                rhino_path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Norviren.net");

            return rhino_path;
        }
        /// <summary>
        /// Gets the reg path TelteRa
        /// </summary>
        public static string TelteRaRegistryRoot => string.Format(@"Software\TelteRa");

        /// <summary>
        /// Gets reg path for Rhino
        /// </summary>
        public static string RhinoRegistryRoot(int rhinoVersion) => string.Format(@"{0}\Rhinoceros\{1}.0", TelteRaRegistryRoot, rhinoVersion);
        /// <summary>
        /// Gets the path of Norviren registry
        /// </summary>
        static string NorvirenRegistryRoot => string.Format(@"Software\Norviren.net\Installer");

        /// <summary>
        /// Gets the path for the Norviren features installed
        /// </summary>
        static string NorvirenRegistryRootFeatures => string.Format(@"{0}\InstalledFeatures", NorvirenRegistryRoot);
        /// <summary>
        /// Checks if Norviren installed key's exists
        /// </summary>
        /// <returns></returns>
        public static bool IsFirstInstall()
        {
            try
            {
                // Opens the current-user key through the default registry view. A missing
                // InstalledFeatures key means nothing has been recorded yet, so the result is
                // true.
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(NorvirenRegistryRootFeatures))
                {
                    return key == null;
                }
            }
            catch
            {
                // Any registry error, such as access denied, is also treated as a first install.
                return true;
            }

        }
        /// <summary>
        /// Get the rhinoceros installed versions
        /// </summary>
        public static int[] GetRhinoVersions()
        {
            try
            {
                List<int> versions = new List<int>();

                // The 64-bit view is requested explicitly, so a 32-bit process still sees the
                // 64-bit install keys.
                using (RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                {
                    // If the parent key is missing, OpenSubKey returns null, GetSubKeyNames
                    // throws, and the catch below returns an empty array.
                    var subKeys = key.OpenSubKey(TelteRaRegistryRoot + "\\Rhinoceros").GetSubKeyNames();

                    foreach (string subKey in subKeys)
                    {
                        // Subkey names are parsed with NumberStyles.Any, which allows a decimal
                        // point with a zero fraction. For example, "7.0" gives 7 and is kept,
                        // "5.0" gives 5 and is rejected by the > 5 test, and "7.5" or any
                        // non-numeric name fails to parse and is skipped.
                        if (int.TryParse(subKey, NumberStyles.Any, new CultureInfo("en-US"), out int version) && version > 5)
                        {
                            // A version is reported only when its Install key yields an executable
                            // that exists on disk. File.Exists returns false for a null path, so
                            // versions with no path drop out.
                            if (File.Exists(GetRhino6x64Path(version)))
                            {
                                versions.Add(version);
                            }
                        }
                    }
                    return versions.ToArray();
                }
            }
            catch
            {
                // Any failure while enumerating discards the partial list and returns an empty
                // one.
                return new int[0];
            }
        }
        /// <summary>
        /// Reads the Plugin options values and saves them in the plugin's PluginOptions Dictionary 
        /// </summary>
        /// <param name="key">the Root HKEY_LOCAL_MACHINE or HKEY_CURRENT_USER</param>
        /// <param name="plugin"></param>
        static void SetPluginOptions(RegistryKey key, RhinoPluginInfo plugin, int rhinoVersion)
        {
            // The options are read from "{Rhinoceros version key}\Global Options\Plug-Ins" under
            // the given root key, keyed by the plug-in GUID.
            RegistryKey pluginOptions = key.OpenSubKey(string.Format(@"{0}\Global Options\Plug-Ins", RhinoRegistryRoot(rhinoVersion)));
            if (pluginOptions != null)
            {
                // PluginOptions stays empty when either the options key or the plug-in's GUID
                // subkey is missing.
                RegistryKey setting = pluginOptions.OpenSubKey(plugin.PlugInId.ToString());
                if (setting != null)
                    foreach (string s in setting.GetValueNames())
                    {
                        // The 'as string' cast stores null for any value that is not a string,
                        // such as a DWORD.
                        plugin.PluginOptions.Add(s, setting.GetValue(s) as string);
                    }
            }
        }
        static void RemovePlugInFromRegistry(RegistryKey key, Guid pluginId, int rhinoVersion)
        {
            // Any failure, including a missing path or denied access, is swallowed, so the caller
            // gets no signal that deletion did not happen.
            try
            {
                string path = $@"{RhinoRegistryRoot(rhinoVersion)}\Plug-Ins\{pluginId}";
                if (key.OpenSubKey(path) != null)
                {
                    key.DeleteSubKeyTree(path, false);
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Builds one RhinoPluginInfo per GUID subkey under the version's Plug-Ins key of the given
        /// root. It fills command names, PlugIn values and options, and keeps only Norviren matches
        /// unless IncludeTelteRa is set. IsJusMe decides whether the info records the current-user
        /// or the local-machine hive.
        /// </summary>
        static RhinoPluginInfo[] GetInstalledPluginsByKey(RegistryKey key, bool IsJusMe, int rhinoVersion, bool IncludeTelteRa = false)
        {
            try
            {
                List<RhinoPluginInfo> plugins = new List<RhinoPluginInfo>();
                string path = RhinoRegistryRoot(rhinoVersion) + @"\Plug-Ins";
                // A missing Plug-Ins key gives an empty result instead of an error.
                RegistryKey plugin_key = key.OpenSubKey(path);
                if (plugin_key != null)
                {
                    foreach (string subKey in plugin_key.GetSubKeyNames())
                    {
                        // rk is not null-checked, and new Guid(subKey) throws FormatException for
                        // any name that is not a GUID. Either failure reaches the catch at the end
                        // and aborts the whole listing.
                        using (RegistryKey rk = plugin_key.OpenSubKey(subKey))
                        {
                            string Organization = rk.GetValue("Organization") as string;
                            string FolderPath = rk.GetValue("FileName") as string;
                            string Name = rk.GetValue("Name") as string;
                            // The recorded hive is what CleanPlugin later uses to open the same
                            // root before deleting.
                            RegistryHive hive = RegistryHive.LocalMachine;
                            if (IsJusMe)
                                hive = RegistryHive.CurrentUser;

                            // rk.ToString() gives the full key name, starting with the hive name,
                            // such as HKEY_LOCAL_MACHINE. CleanPlugin strips that prefix again
                            // before deleting.
                            RhinoPluginInfo info = new RhinoPluginInfo(new Guid(subKey), hive)
                            {
                                Organization = Organization,
                                RegPath = rk.ToString(),
                                FolderPath = FolderPath,
                                JusMe = IsJusMe,
                                Name = Name
                            };

                            using (RegistryKey rc = rk.OpenSubKey("CommandList"))
                            {
                                if (rc != null)
                                    info.CommandList = rc.GetValueNames();
                                else
                                    info.CommandList = null;
                            }

                            using (RegistryKey rp = rk.OpenSubKey("PlugIn"))
                            {
                                if (rp != null)
                                {
                                    string[] plugInValues = rp.GetValueNames();
                                    foreach (string s in plugInValues)
                                    {
                                        info.PlugIn.Add(s, rp.GetValue(s) as string);
                                    }
                                }
                            }

                            // Replaces FolderPath with the plug-in's own folder, taken from the
                            // registered file path. For example, with Name "Foo", the path
                            // C:\X\Plug-ins\Foo (id)\bin\Foo.rhp gives C:\X\Plug-ins\Foo (id).
                            // IndexOf finds the first occurrence of Name, and the next backslash
                            // after it ends the folder. The "Plug-ins" test is case-sensitive.
                            if (info.PlugIn.ContainsKey("FileName") && !string.IsNullOrEmpty(info.PlugIn["FileName"]))
                            {
                                string filename = info.PlugIn["FileName"];
                                if (filename.Contains(@"Plug-ins") && !string.IsNullOrEmpty(info.Name))
                                {
                                    int index = filename.IndexOf(info.Name);
                                    if (index != -1)
                                    {
                                        int lastIndex = filename.IndexOf(@"\", index);
                                        if (lastIndex != -1)
                                        {
                                            string folderPath = filename.Substring(0, lastIndex);
                                            // FolderPath is replaced only when the derived folder
                                            // exists; otherwise the FileName value read from the
                                            // key is kept.
                                            if (Directory.Exists(folderPath))
                                                info.FolderPath = folderPath;
                                        }
                                    }
                                }
                            }

                            SetPluginOptions(key, info, rhinoVersion);

                            // Non-Norviren plug-ins are dropped unless IncludeTelteRa is set.
                            if (info.IsNorviren || IncludeTelteRa)
                                plugins.Add(info);
                        }
                    }
                }
                return plugins.ToArray();
            }
            catch (Exception ex)
            {
                // Only the inner message is carried over, prefixed with the method name.
                throw new Exception(string.Format("GetInstalledPluginsByKey(): {0}", ex.Message));
            }
        }

        public static IEnumerable<InstallerLibrary.Helpers.Classes.S3DExtFeature> GetInstalledPackages(int rhinoVersion)
        {
            try
            {
                List<InstallerLibrary.Helpers.Classes.S3DExtFeature> installedPackages = new List<InstallerLibrary.Helpers.Classes.S3DExtFeature>();
                string packagesDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    "TelteRa", "Rhinoceros", "packages", $"{rhinoVersion}.0");

                // Each directory under packages\{version}.0 is one package, and its subdirectories
                // are that package's installed versions. A missing packages directory throws and
                // is rethrown below with the method name.
                foreach (var packagedir in Directory.EnumerateDirectories(packagesDirectory))
                {
                    var packageDirs = Directory.EnumerateDirectories(packagedir);
                    // The first version folder is the starting candidate. A package folder with no
                    // subfolders gives null here and is skipped at the IsNullOrEmpty check.
                    string packageDir = Path.GetFileName(packageDirs.FirstOrDefault());

                    if (packageDirs.Count() > 1)
                    {
                        foreach (string version in packageDirs)
                        {
                            // Switches the candidate to a later folder each time
                            // MiscHelper.VersionIsGreater(candidate, folder) returns true, so the
                            // result depends entirely on that comparison.
                            if (MiscHelper.VersionIsGreater(packageDir, Path.GetFileName(version)))
                                packageDir = Path.GetFileName(version);
                        }
                    }

                    if (!string.IsNullOrEmpty(packageDir))
                    {
                        installedPackages.Add(new InstallerLibrary.Helpers.Classes.S3DExtFeature()
                        {
                            Name = Path.GetFileName(packagedir),
                            Version = Path.GetFileName(packageDir)
                        });
                    }
                }
                return installedPackages;
            }
            catch (Exception ex)
            {
                throw new Exception("GetInstalledPackages(): " + ex.Message);
            }
        }

        /// <summary>
        /// Gets the Installed Plugins
        /// </summary>
        /// <returns></returns>
        public static RhinoPluginInfo[] GetInstalledPlugins(int rhinoVersion, bool IncludeTelteRa = false)
        {
            try
            {
                List<RhinoPluginInfo> plugins = new List<RhinoPluginInfo>();

                using (RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                {
                    // Machine-wide plug-ins come first and are marked as not JusMe.
                    plugins.AddRange(GetInstalledPluginsByKey(key, false, rhinoVersion, IncludeTelteRa));
                }

                bool jusMePluginFound = false;
                using (RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64))
                {
                    var jusMePlugins = GetInstalledPluginsByKey(key, true, rhinoVersion, IncludeTelteRa);
                    plugins.AddRange(jusMePlugins);
                    // Current-user entries from the 64-bit view suppress the 32-bit lookup below.
                    // The same plug-in listed in several hives appears once per hive, because
                    // results are not merged.
                    jusMePluginFound = jusMePlugins.Length > 0;
                }

                // 32 BITS is not supported, but I'm looking at the plugin info
                using (RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32))
                {
                    if (!jusMePluginFound)
                        plugins.AddRange(GetInstalledPluginsByKey(key, true, rhinoVersion, IncludeTelteRa));
                }

                return plugins.ToArray();
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetInstalledPlugins(): {0}", ex.Message));
            }
        }

        /// <summary>
        /// Get installed plugins that contains a rui or a rip
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<Tuple<string, string>> GetAppDataPlugins()
        {
            try
            {
                // Looks through each immediate subfolder of the app-data Plug-ins directory.
                string directory = string.Format(@"{0}\{1}\{2}\{3}\{4}",
                    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    "TelteRa", "Rhinoceros", "8.0", "Plug-ins");

                List<Tuple<string, string>> foldersPlugins = new List<Tuple<string, string>>();
                foreach (var dir in Directory.EnumerateDirectories(directory))
                {
                    // Searches the whole subtree for a file whose name starts with RD_, and falls
                    // back to S3D_ only when none is found. Folders with neither are ignored.
                    string subfolderRiP = Directory.EnumerateFiles(dir, "RD_*", SearchOption.AllDirectories).FirstOrDefault();
                    if (subfolderRiP == null)
                        subfolderRiP = Directory.EnumerateFiles(dir, "S3D_*", SearchOption.AllDirectories).FirstOrDefault();

                    if (subfolderRiP != null)
                    {
                        // The greedy pattern keeps everything before the last " (…)" group. For
                        // example, "My Tool (0a1b-2c)" gives "My Tool". A folder without that
                        // suffix fails to match and is skipped.
                        var match = Regex.Match(Path.GetFileName(dir), @".+(?=\s\([0-9a-zA-Z-]+\))"); // name before " (guid)"
                        if (match.Success)
                        {
                            foldersPlugins.Add(new Tuple<string, string>(match.Value, dir));
                        }
                    }
                }
                return foldersPlugins;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetAppDataPlugins(): {0}", ex.Message));
            }
        }

        /// <summary>
        /// Gets the specific Path for Rhinoceros executable
        /// </summary>
        static string SearchSpecificRegKey(string keyName)
        {
            // Lookups always use the 64-bit local-machine view, whatever the bitness of the
            // process.
            using (var hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            {
                RegistryKey rhinoKey = hklm.OpenSubKey(keyName);

                if (rhinoKey != null)
                {
                    string installPath = rhinoKey.GetValue("InstallPath") as string;
                    if (!string.IsNullOrEmpty(installPath))
                    {
                        // A non-empty InstallPath takes priority. For example, C:\Apps\R gives
                        // C:\Apps\R\System\Rhino.exe. executable.x64 is read only when InstallPath
                        // is missing or empty.
                        return Path.Combine(installPath, @"System\Rhino.exe");
                    }
                    else
                    {
                        string exec64Bits = rhinoKey.GetValue("executable.x64") as string;
                        if (!string.IsNullOrEmpty(exec64Bits))
                            return exec64Bits;
                    }

                }
            }

            return null;
        }

        #region RESOURCES AND CLEAN
        static string FormatResourceName(Assembly assembly, string resourceName)
        {
            // Follows manifest resource naming: the assembly name, then the path with spaces
            // turned into underscores and slashes into dots. For example, assembly "Setup" and
            // "Plug Ins/F1 x.rhp" give "Setup.Plug_Ins.F1_x.rhp".
            return assembly.GetName().Name + "." + resourceName.Replace(" ", "_").Replace("\\", ".").Replace("/", ".");
        }
        static string[] GetInstallers()
        {
            // Depends on Caller being assigned first.
            return Caller.GetManifestResourceNames();
        }
        /// <summary>
        /// Remove current installer from registry
        /// </summary>
        public static void RemoveCurrentInstaller()
        {
            Assembly CurrentAssembly = Caller;
            using (var hkcu = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64))
            {
                RegistryKey NorvirenRegistryRoot = hkcu.OpenSubKey(@"Software\Norviren.net\", true);
                try
                {
                    // Removes the subkey named after the assembly's full name. The false argument
                    // makes a missing subkey a no-op rather than an error.
                    NorvirenRegistryRoot.DeleteSubKeyTree(CurrentAssembly.FullName, false);
                }
                finally
                {
                    // The finally block closes both keys even when the deletion throws.
                    NorvirenRegistryRoot.Close();
                    hkcu.Close();
                }
            }
        }
        /// <summary>
        /// Cleans an Norviren plugin
        /// Although, the plugin does not appear in Plugin Manager of Rhinoceros
        /// two or more plugins can be installed as the same time like the same plugin ($> Unknown Command)
        /// </summary>
        /// <param name="plugin"></param>
        public static void CleanPlugin(RhinoPluginInfo plugin)
        {
            try
            {
                using (RegistryKey key = RegistryKey.OpenBaseKey(plugin.Hive, RegistryView.Registry64))
                {
                    // Strips the hive prefix that was stored in RegPath, so DeleteSubKeyTree gets
                    // a path relative to the base key opened above.
                    string regHive = plugin.RegPath?.Replace(@"HKEY_LOCAL_MACHINE\", "");

                    if (plugin.Hive == RegistryHive.CurrentUser)
                        regHive = plugin.RegPath?.Replace(@"HKEY_CURRENT_USER\", "");

                    // FolderPath may point at the .rhp file itself rather than its folder, so the
                    // parent directory is used in that case.
                    bool isInstallerFile = plugin.FolderPath?.EndsWith(".rhp") ?? false;
                    string directory = plugin.FolderPath;
                    if (isInstallerFile)
                    {
                        directory = Path.GetDirectoryName(plugin.FolderPath);
                    }

                    // Folder cleanup is skipped when the directory is already gone, but the
                    // registry key is still deleted at the end.
                    if (Directory.Exists(directory))
                    {
                        // Collects the rui files before removing the folder
                        string[] ruiFiles = Directory.GetFiles(directory, "*.rui", SearchOption.AllDirectories);

                        // DeleteFolder clears read-only flags and retries, so a locked folder can
                        // delay this step by several seconds.
                        DeleteFolder(directory);

                        string upperFolder = string.Empty;
                        string[] directories = directory.Split('\\');
                        int index = 0;
                        // Rebuilds the path up to and including the Plug-Ins segment, then appends
                        // the next segment, e.g. "C:\U\Plug-Ins\Foo (id)\sub" gives
                        // "C:\U\Plug-Ins\Foo (id)". The drive gets a trailing backslash so
                        // Path.Combine keeps it rooted. If no segment matches, no parent folder
                        // is removed.
                        foreach (var dir in directories)
                        {
                            upperFolder = Path.Combine(upperFolder, dir);
                            if (index == 0) upperFolder += '\\';
                            index++;

                            if (dir.Equals("Plug-Ins", StringComparison.OrdinalIgnoreCase))
                                break;
                        }
                        // True only when the loop broke on the Plug-Ins segment before the last
                        // segment, so a segment follows it. That segment, the plug-in's top
                        // folder, is then deleted.
                        if (index < directories.Length)
                        {
                            upperFolder = Path.Combine(upperFolder, directories[index]);
                            DeleteFolder(upperFolder);

                            // Deletes both the brace and the parenthesis spelling of the same
                            // folder. For example, "Foo (abc)" also removes "Foo {abc}", and "Foo
                            // {abc}" also removes "Foo (abc)". DeleteFolder ignores missing
                            // folders.
                            if (upperFolder.Contains("{"))
                            {
                                upperFolder = upperFolder.Replace("{", "(").Replace("}", ")");
                            }
                            else
                            {
                                upperFolder = upperFolder.Replace("(", "{").Replace(")", "}");
                            }

                            DeleteFolder(upperFolder);
                        }

                        // Removes .RUI files associated to this plugin
                        RemoveRuiFiles(plugin, ruiFiles);
                    }

                    // The false argument means a key that is already gone raises no error.
                    key.DeleteSubKeyTree(regHive, false);
                }
            }
            catch (Exception ex)
            {
                // Every failure surfaces as a single exception with this prefix and the original
                // message.
                throw new Exception("Clean: -> " + ex.Message);
            }
        }

        /// <summary>
        /// Removes plugin ruis 
        /// </summary>
        /// <param name="rhinoPluginInfo"></param>
        /// <param name="ruiFiles"></param>
        static void RemoveRuiFiles(RhinoPluginInfo rhinoPluginInfo, IEnumerable<string> ruiFiles)
        {
            try
            {
                // Deletes the <Name>.rui file, and any file matching the name of a collected .rui,
                // from this fixed UI folder. Only file names are compared, so the files' locations
                // inside the plug-in folder do not matter.
                string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"TelteRa\Rhinoceros\7.0\UI\Plug-ins");
                string fileName = rhinoPluginInfo.Name + ".rui";

                string filePath = Path.Combine(path, fileName);
                if (File.Exists(filePath))
                    File.Delete(filePath);

                foreach (string rui in ruiFiles)
                {
                    fileName = Path.GetFileName(rui);
                    filePath = Path.Combine(path, fileName);

                    if (File.Exists(filePath))
                        File.Delete(filePath);
                }
            }
            catch (Exception ex)
            {
                // Unlike the other wrappers, this one keeps the original exception as
                // InnerException.
                throw new Exception("RemoveRuiFiles: " + ex.Message, ex); ;
            }
        }

        /// <summary>
        /// Delete (recursively) all files
        /// https://stackoverflow.com/questions/8609512/directory-delete-doesnt-work-the-first-time
        /// </summary>
        /// <param name="folder"></param>
        static void DeleteFolder(string folder)
        {
            // Makes up to ten attempts, one second apart, each time an IOException occurs. After
            // the tenth failure it returns without deleting and without reporting. Other exception
            // types, such as UnauthorizedAccessException, are not caught and propagate.
            for (int retry = 0; retry < 10; retry++)
            {
                try
                {
                    if (Directory.Exists(folder))
                    {
                        ClearReadOnly(new DirectoryInfo(folder));
                        Directory.Delete(folder, true);
                    }
                    // A missing folder also ends the loop at once, so deleting a folder that is
                    // absent is a no-op.
                    break;
                }
                catch (IOException)
                {
                    GC.Collect();
                    Thread.Sleep(1000);
                    continue;
                }
            }
        }
        /// <summary>
        /// Remove readonly attributes
        /// https://stackoverflow.com/questions/1031039/how-to-remove-read-only-attribute-from-a-directory
        /// </summary>
        /// <param name="parentDirectory"></param>
        static void ClearReadOnly(DirectoryInfo parentDirectory)
        {
            if (parentDirectory != null)
            {
                // A recursive Directory.Delete fails on read-only entries, so the flag is cleared
                // on this directory, its files and, through recursion, every subdirectory.
                parentDirectory.Attributes &= ~FileAttributes.ReadOnly;
                foreach (FileInfo fileInfo in parentDirectory.GetFiles())
                {
                    fileInfo.Attributes &= ~FileAttributes.ReadOnly;
                }

                foreach (DirectoryInfo childDirInfo in parentDirectory.GetDirectories())
                    ClearReadOnly(childDirInfo);
            }
        }
        /// <summary>
        /// Unpackage installers from this Assemmbly
        /// </summary>
        /// <param name="ResourceName"></param>
        /// <param name="DestinationPath"></param>
        public static void UnpackResource(string ResourceName, string DestinationPath, bool Overwrite = true)
        {
            try
            {
                // Reads from the assembly that contains this code, not from Caller.
                byte[] file_info = GetResource(ResourceName, Assembly.GetExecutingAssembly());

                if (file_info != null && file_info.Length > 0)
                {
                    // With Overwrite false, an existing destination file is left untouched. A
                    // resource that is missing or empty always throws.
                    if (Overwrite || !File.Exists(DestinationPath))
                        File.WriteAllBytes(DestinationPath, file_info);
                }
                else
                {
                    throw new Exception("Unpack error");
                }
            }
            catch (Exception ex)
            {
                // The rethrown message includes the resource name, so the caller can tell which
                // resource failed.
                throw new Exception(string.Format("UnpackResource: {0} {1}", ResourceName, ex.Message));
            }
        }
        /// <summary>
        /// Gets a resource file from the assembly
        /// </summary>
        /// <param name="resourceName"></param>
        /// <returns></returns>
        public static byte[] GetResource(string resourceName, Assembly Caller = null)
        {
            try
            {
                Assembly assembly = Caller;
                // Falls back to the executing assembly when no assembly is passed.
                if (assembly == null)
                    assembly = Assembly.GetExecutingAssembly();

                Stream stream = assembly.GetManifestResourceStream(resourceName);

                string[] names = assembly.GetManifestResourceNames();

                // A name that matches no manifest resource gives a null stream, which is turned
                // into an exception here.
                if (stream == null)
                    throw new Exception(string.Format("{0} does not found.", resourceName));

                byte[] result = null;
                using (BinaryReader br = new BinaryReader(stream))
                {
                    // Reads the whole stream in one call. Disposing the reader also closes the
                    // resource stream.
                    result = br.ReadBytes((int)stream.Length);
                }

                return result;
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("GetResource {0}", ex.Message));
            }
        }
        #endregion
    }
}
