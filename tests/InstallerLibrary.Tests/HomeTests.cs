/*
 * Runs the installer helpers against the current user's registry and application data, with HOME
 * redirected to a test folder. The constructor checks that redirection before every test. The
 * tests cover round trips of installation status and install path, feature release versions and
 * the first-install flag, and plugin discovery under a host version's registry key. They also
 * check that the highest package version is picked, and that feature XML served by a local HTTP
 * listener is filtered by host version.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using InstallerLibrary.Helpers;
using Microsoft.Win32;
using Xunit;

namespace InstallerLibrary.Tests
{
    /// <summary>
    /// Tests that write to HKCU and app data: the test host's HOME is obj/testhome (see the project file)
    /// </summary>
    public class HomeTests
    {
        public HomeTests()
        {
            // Every test here writes lasting user state, so none runs unless the personal folder
            // is the test home.
            Assert.EndsWith("testhome", Environment.GetFolderPath(Environment.SpecialFolder.Personal));
        }

        [Fact]
        public void InstallerStatus_RoundTripsInRegistry()
        {
            InstHelper.SetInstallationOnGoing();
            Assert.True(InstHelper.InstallationOnGoing());
            InstHelper.SetInstallationDone();
            Assert.False(InstHelper.InstallationOnGoing());

            // Deleting the Path value makes GetRhiExecPath fall back to Program Files joined with
            // the company folder. Passing false means no error is raised when the value is already
            // absent.
            using (var key = Registry.CurrentUser.CreateSubKey(@"Software\Norviren.net\Installer"))
                key.DeleteValue("Path", false);
            Assert.Equal(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Norviren.net"), RhinoPathHelper.GetRhiExecPath());
            InstHelper.SetCurrentInstallPath("/opt/setup");
            Assert.Equal("/opt/setup", RhinoPathHelper.GetRhiExecPath());

            InstHelper.SetLocalFeatureRelease("F285", "1.0.2.0");
            Assert.Equal("1.0.2.0", S3DInstallHelper.CurrentLocalNoticeVersion(285));
            Assert.False(InstHelper.IsFirstIntall);
            InstHelper.ResetUpdates();
            Assert.Equal("0.0.0.0", InstHelper.GetLocalFeatureRelease("F285"));
            Assert.True(InstHelper.IsFirstIntall);
        }

        [Fact]
        public void InstalledPlugins_AreReadFromRegistry()
        {
            string root = @"Software\TelteRa\Rhinoceros\7.0\Plug-Ins\";
            using (var key = Registry.CurrentUser.CreateSubKey(root + "{11111111-2222-3333-4444-555555555555}"))
                key.SetValue("Name", "S3D_Tool");
            using (var key = Registry.CurrentUser.CreateSubKey(root + "{66666666-2222-3333-4444-555555555555}"))
                key.SetValue("Name", "Other");

            // By default only the S3D_Tool key is returned, and it is reported as coming from the
            // CurrentUser hive. With IncludeTelteRa: true, both keys come back.
            var plugins = RhinoPathHelper.GetInstalledPlugins(7);
            Assert.Equal("S3D_Tool", Assert.Single(plugins).Name);
            Assert.Equal(RegistryHive.CurrentUser, plugins[0].Hive);
            Assert.Equal(2, RhinoPathHelper.GetInstalledPlugins(7, IncludeTelteRa: true).Length);
        }

        [Fact]
        public void InstalledPackages_ReportHighestVersion()
        {
            string packages = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TelteRa", "Rhinoceros", "packages", "7.0");
            // Versions must be compared numerically, not as text. Sorted as strings, "1.9.3" would
            // rank highest, but 1.10.0 is expected.
            foreach (string version in new[] { "1.2.0", "1.10.0", "1.9.3" })
                Directory.CreateDirectory(Path.Combine(packages, "Tool", version));

            var package = Assert.Single(RhinoPathHelper.GetInstalledPackages(7));
            Assert.Equal("Tool", package.Name);
            Assert.Equal("1.10.0", package.Version);
        }

        [Fact]
        public async Task GetFeatures_KeepsThoseForTheHostVersion()
        {
            // Elements back to back: each one is read
            const string xml = "<features><feature id=\"1\" version=\"7.1.0.0\">One</feature><feature id=\"2\" version=\"8.0.0.0\">Two</feature>"
                + "<feature id=\"x\" version=\"7.0.0.0\">Bad</feature><beta id=\"1\" version=\"7.2.0.0\">One beta</beta><feature id=\"3\" version=\"7.0.0.0\">Three</feature></features>";
            // Binding to port 0 lets the system choose a free port. The probe is stopped so
            // HttpListener can take that same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add($"http://127.0.0.1:{port}/");
                listener.Start();
                // The background loop answers the first two requests with the same XML body.
                _ = Task.Run(() =>
                {
                    // Two requests: the probe and the XML read
                    for (int i = 0; i < 2; i++)
                    {
                        var context = listener.GetContext();
                        byte[] body = Encoding.UTF8.GetBytes(xml);
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                });

                var features = await S3DInstallHelper.GetFeatures($"http://127.0.0.1:{port}/[RhinoVersion]", 7, beta: true);
                Assert.Equal(new[] { 1, 3 }, features.Select(f => f.Id));
                Assert.Equal("One beta", features[0].Name);
                Assert.Equal("7.2.0.0", features[0].Version);
            }
        }
    }
}
