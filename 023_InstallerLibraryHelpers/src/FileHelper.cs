/*
 * Supports package preparation from a Windows Forms UI by generating and reading a Yak manifest,
 * picking a file, listing file names and toggling a warning label. CreateManifest and OpenManifest
 * both set the process-wide current directory to the given folder and leave it there. OpenManifest
 * depends on that directory to find manifest.yml by its relative name.
 */
using System.IO;
using System.Linq;
using InstallerLibrary.Helpers.Classes;
using Microsoft.Win32;
using YamlDotNet.Core;
using YamlDotNet.Serialization;
using YamlDotNet.Serialization.NamingConventions;
using MessageBoxWin = System.Windows.Forms.MessageBox;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;

namespace InstallerLibrary.Helpers
{
    internal class FileHelper
    {
        /// <summary>
        /// Runs "yak.exe spec" from the Rhino folder, then reads manifest.yml. The tool is started
        /// in filePath, which becomes the process's current directory.
        /// </summary>
        public static ManifestContent CreateManifest(string filePath, int rhinoVersion)
        {
            System.Environment.CurrentDirectory = filePath;
            // ExecuteProcess waits for the tool to exit, so the manifest is read only after yak
            // has finished.
            DosHelper.ExecuteProcess(RhinoPathHelper.GetRhino6x64Path(rhinoVersion) + "\\yak.exe", "spec");
            return OpenManifest(filePath);
        }

        public static ManifestContent OpenManifest(string filePath)
        {
            System.Environment.CurrentDirectory = filePath;
            // YAML keys are matched to ManifestContent properties in camelCase, so "name" maps to
            // Name.
            IDeserializer deserializer = new DeserializerBuilder()
                .WithNamingConvention(CamelCaseNamingConvention.Instance)
                .Build();
            // The relative name resolves against the directory set just above. A missing file
            // makes File.OpenText throw, and nothing here catches it.
            using (StreamReader sr = File.OpenText("manifest.yml"))
            {
                return deserializer.Deserialize<ManifestContent>(sr);
            }
        }

        public static string SelectFile(string filter, string title)
        {
            string selFile = "";

            OpenFileDialog fileDialog = new()
            {
                Filter = filter,
                Title = title,
            };

            if (fileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                try
                {
                    selFile = fileDialog.FileName;
                }
                catch (System.Security.SecurityException ex)
                {
                    MessageBoxWin.Show($"Security error.\n\nError message: {ex.Message}\n\n" +
                    $"Details:\n\n{ex.StackTrace}");
                }
            }
            else
            {
                // A cancelled or closed dialog returns the literal "Cancel", so callers must
                // compare against it. An empty string comes back only when reading FileName raised
                // a SecurityException.
                return "Cancel";
            }
            return selFile;
        }

        public static void ListFiles(string[] files, System.Windows.Forms.ListBox lstFiles)
        {
            lstFiles.Items.Clear();

            string[] strFiles = new string[files.Length];
            for (int i = 0; i < files.Length; i++)
            {
                strFiles[i] = Path.GetFileName(files[i]);
            }

            lstFiles.Items.AddRange(strFiles);
        }

        public static void RaiseFileMissingWarnings(string dir, System.Windows.Forms.Label lblToolbar)
        {
            // Only files directly in dir are checked, and the extension must match ".rui" exactly,
            // so ".RUI" counts as missing and the label is shown.
            if (!Directory.GetFiles(dir).Where(file => Path.GetExtension(file) == ".rui").Any())
            {
                lblToolbar.Show();
            }
            else
            {
                lblToolbar.Hide();
            }
        }
    }
}
