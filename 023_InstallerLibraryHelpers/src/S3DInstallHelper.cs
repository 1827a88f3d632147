/*
 * Provides static helpers for the installer. They parse feature numbers from archive file names,
 * count matching processes, raise installer lifecycle events, check the license key through Hasp0,
 * and download the remote features.xml list filtered by the host's major version. The static
 * CheckUpdates flag controls whether UpdateFeatureAvailable really compares versions, and
 * RemoteFeatures and LocalFeatures hold feature arrays that callers store and share. GetFeatures
 * first tests the URL with HttpClient, then reads the same URL again with XmlTextReader.
 */
#region USING
using System;
using System.Collections.Generic;
using System.IO;
using InstallerLibrary.Helpers.Classes;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Xml;
using System.Net.Http;
using Aladdin.HASP;
using System.Reflection;
using Microsoft.Win32;
using System.Linq;
using System.Net;

#endregion

namespace InstallerLibrary.Helpers
{
    /// <summary>
    /// CLASS HELPERS FOR NORVIREN.NET INSTALLERS
    /// </summary>
    public class S3DInstallHelper
    {
        static List<string> LOAD_ASSEMBLIES = new List<string> { "hasp_net_windows.dll", @"ICSharpCode.SharpZipLib.dll" };

        // Check HASP Environment
        static public void HASP_Check()
        {
        }

        /// <summary>
        /// Gets the Feature Number from the file archive
        /// </summary>
        /// <param name="fileName">file archive (i.e. F285.rhp)</param>
        /// <returns></returns>
        public static int FeatureFile(string fileName)
        {
            // For "F285.rhp" the name "F285" loses its leading F, giving "285" and the result 285.
            // For "F12.1.0.0.0.rhp" only the first part counts, giving 12. A first part that is
            // not a number gives 0.
            string[] featVer = Path.GetFileNameWithoutExtension(fileName).Trim('F').Split('.');
            if (int.TryParse(featVer[0], out int id))
            {
                return id;
            }

            return 0;
        }
        /// <summary>
        /// Check the file name
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static bool CheckName(string fileName)
        {
            string[] featVer = Path.GetFileNameWithoutExtension(fileName).Trim('F').Split('.');

            // Accepts a bare feature number or a number followed by a four-part version, where
            // every part is an integer. For example, "F285.rhp" and "F285.1.2.3.4.rhp" pass, while
            // "F285.1.rhp" (two parts) and "F285a.rhp" fail.
            if (featVer.Length != 1 && featVer.Length != 5)
                return false;

            foreach (string s in featVer)
            {
                if (!int.TryParse(s, out int ver))
                {
                    return false;
                }
            }

            return true;
        }
        /// <summary>
        /// Find Rhinoceros path
        /// </summary>
        public static string GetRhinoPath(int rhinoVersion)
        {
            return RhinoPathHelper.GetRhino6x64Path(rhinoVersion);
        }
        /// <summary>
        /// If checked, UpdateFeatureAvailable compares the local and remote versions.
        /// </summary>
        public static bool CheckUpdates { get; set; } = false;
        public static void SetPlugin(bool CheckUpdates = false)
        {
            S3DInstallHelper.CheckUpdates = true;
        }

        public static S3DExtFeature[] RemoteFeatures { get; set; }
        public static S3DExtFeature[] LocalFeatures { get; set; }

        /// <summary>
        /// Returns the number of processes whose names contain the text, unlike
        /// RhinoPathHelper.CheckRhinoOpen, which only loops while at least one exists.
        /// </summary>
        public static int CheckRhinoInstances()
        {
            int rhinos = 0;

            foreach (Process p in Process.GetProcesses())
            {
                if (p.ProcessName.Contains("Rhino"))
                    rhinos++;
            }

            return rhinos;
        }
        public static event EventHandler InstallationEndStatus;
        public static event EventHandler InstallationExit;
        public static event EventHandler CloseInstallWindow;

        public static void RunCloseInstallWindow()
        {
            // Subscribers get a fresh object as the sender here, while the other two raisers pass
            // null.
            CloseInstallWindow?.Invoke(new object(), EventArgs.Empty);
        }

        public static void InstallationEndStatusInvoke()
        {
            InstallationEndStatus?.Invoke(null, new EventArgs());
        }

        public static void InstallationExitInvoke()
        {
            InstallationExit?.Invoke(null, new EventArgs());
        }

        public static Assembly CallingAssembly { get; private set; }
        public static bool SentinelEnvironment { get => InstHelper.IsSentinelEnviromentInstalled(); }

        public static bool Dll4HaspInstalled { get => InstHelper.DllInstalled(); }

        public static bool CheckKey()
        {
            try
            {
                // Returns true only when Hasp0 reports StatusOk after FlushLicense. Any exception,
                // such as one raised while loading the key library, gives false.
                var hasp = new Hasp0();
                hasp.FlushLicense();
                if (hasp.Status == HaspStatus.StatusOk)
                    return true;
            }
            catch
            {
                return false;
            }
            return false;
        }
        /// <summary>
        /// Gets a list of features registered online
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public async static Task<S3DExtFeature[]> GetFeatures(string url, int rhinoVersion, bool beta)
        {
            // The placeholder is replaced with the version number, so "[RhinoVersion]" becomes "7"
            // for version 7, before features.xml is appended.
            url = url.Replace("[RhinoVersion]", rhinoVersion.ToString());

            string xmlURL = string.Format("{0}/features.xml", url);

            try
            {
                using (var client = new HttpClient())
                {
                    var response = await client.GetAsync(xmlURL, HttpCompletionOption.ResponseContentRead);
                    if (!response.IsSuccessStatusCode)
                    {
                        throw new Exception("Cannot connect to server");
                    }
                }
            }
            catch
            {
                // Any failure here, whether a non-success status or a network error, is replaced
                // by this one generic message.
                throw new Exception("RHINOCEROS cannot access the INTERNET or the Norviren server is not responding. Please verify that Rhinoceros can acces the internet");
            }

            XmlTextReader reader = null;

            var features = new Dictionary<int, S3DExtFeature>();
            try
            {
                // A second request to the same URL actually supplies the data. DTD processing is
                // prohibited for this reader.
                reader = new XmlTextReader(xmlURL);
                reader.DtdProcessing = DtdProcessing.Prohibit;
                await Task.Run(() => reader.MoveToContent());

                string name = "", id = "", version = "0.0.0.0";

                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element && reader.Name == "feature")
                    {
                        name = reader.Name;
                        id = reader.GetAttribute("id");
                        version = reader.GetAttribute("version");
                        // Moves to the element's first child. Only an element whose first child is
                        // a text node gives a feature, and that text becomes its Name.
                        reader.Read();

                        if (reader.NodeType == XmlNodeType.Text && reader.HasValue && !string.IsNullOrEmpty(id))
                        {
                            // The first feature seen for an id wins, and later non-beta entries
                            // with the same id are ignored.
                            if (int.TryParse(id, out int FeatID) && !features.ContainsKey(FeatID))
                            {
                                var newFeature = new S3DExtFeature();
                                newFeature.Id = FeatID;
                                newFeature.Name = reader.Value;
                                newFeature.Version = version;
                                newFeature.RhinoVersion = rhinoVersion;

                                if (int.TryParse(version.Split('.')[0], out int verInt))
                                {
                                    if ((rhinoVersion == 6 && verInt < 7)
                                        || (rhinoVersion == verInt || rhinoVersion == -1))
                                        features.Add(FeatID, newFeature);
                                }
                            }
                        }
                    }
                    else if (beta && reader.NodeType == XmlNodeType.Element && reader.Name == "beta")
                    {
                        name = reader.Name;
                        id = reader.GetAttribute("id");
                        version = reader.GetAttribute("version");
                        reader.Read();

                        if (reader.NodeType == XmlNodeType.Text && reader.HasValue && name.Equals("beta") && !string.IsNullOrEmpty(id))
                        {
                            if (int.TryParse(id, out int FeatID))
                            {
                                var newFeature = new S3DExtFeature();
                                newFeature.Id = FeatID;
                                newFeature.Name = reader.Value;
                                newFeature.Version = version;
                                newFeature.RhinoVersion = rhinoVersion;

                                if (int.TryParse(version.Split('.')[0], out int verInt))
                                {
                                    if ((rhinoVersion == 6 && verInt < 7)
                                        || (rhinoVersion == verInt || rhinoVersion == -1))
                                    {
                                        // Beta entries are read only when beta is true, and they
                                        // replace an earlier feature with the same id. A normal
                                        // entry that appears after them for that id is then
                                        // ignored.
                                        if (!features.ContainsKey(FeatID))
                                            features.Add(FeatID, newFeature);
                                        else
                                            features[FeatID] = newFeature;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors while reading or parsing are wrapped in MethodException, and the finally
                // block still closes the reader.
                throw new MethodException(ex, "GetFeatures");
            }
            finally
            {
                if (reader != null) reader.Close();
            }

            return new List<S3DExtFeature>(features.Values).ToArray();
        }

        /// <summary>
        /// Check Feature updates
        /// </summary>
        /// <param name="LocalVersion"></param>
        /// <param name="RemoteVersion"></param>
        /// <returns></returns>
        public static bool UpdateFeatureAvailable(int LocalVersion, int RemoteVersion)
        {
            // When CheckUpdates is false every feature counts as updatable. Otherwise, for
            // example, local 3 and remote 4 give true, while 4 and 4 give false.
            if (!CheckUpdates)
                return true;

            return LocalVersion < RemoteVersion;
        }

        public static string CurrentLocalNoticeVersion(int Id)
        {
            string version = InstHelper.GetLocalFeatureRelease($"F{Id}");
            return version;
        }

        public static string CurrentLocalVersion(S3DExtFeature Feature)
        {
            string version = InstHelper.GetLocalFeatureRelease($"F{Feature.Id}");

            if (!string.IsNullOrEmpty(version))
                return version;

            return "0.0.0.0";
        }

        private static Dictionary<string, string> _Updated;
        public static Dictionary<string, string> Updated
        {
            get
            {
                if (_Updated == null)
                    _Updated = new Dictionary<string, string>();
                return _Updated;
            }
            private set
            {
                if (_Updated == null)
                    _Updated = new Dictionary<string, string>();
                _Updated = value;
            }
        }

        public static object t { get; private set; }

        public static bool HasConnection(string URL)
        {
            try
            {
                Uri url = new Uri(URL);
                // Only the host part of the URL is contacted, always over plain http, so the path
                // and scheme are ignored. An invalid URL, or any failure to get a response, gives
                // false.
                WebRequest webRequest = WebRequest.Create(string.Format("http://{0}", url.Host));
                try
                {
                    webRequest.GetResponse().Close();
                    webRequest = null;
                    return true;
                }
                catch
                {
                    webRequest = null;
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }
    }
}
