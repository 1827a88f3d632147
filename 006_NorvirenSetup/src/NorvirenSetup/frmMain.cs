/*
 * Unpacks a zip embedded in the executable into a temp folder, runs the two extracted programs one
 * after another with elevation and waits for each to exit, then deletes the folder and closes the
 * application. Windowed runs start this from the form's Shown event on a worker thread, while
 * silent runs call Init directly. Progress goes to a timestamped log in Documents, and exceptions
 * go to a separate log in the temp directory.
 */
using System.Diagnostics;
using System.IO.Compression;
using System.Reflection;

namespace NorvirenSetup;

public partial class frmMain : Form
{
    public frmMain()
    {
        InitializeComponent();
        // Starting on Shown lets the label be drawn first, and Task.Run keeps the blocking waits
        // for the child processes off the UI thread.
        Shown += (s, e) =>
        {
            Task.Run(() =>
            {
                Init();
            });
        };
    }

    /// <summary>
    /// The returned task ends once setup has ended or failed.
    /// </summary>
    public async Task Init(bool silent = false)
    {
        try
        {
            await LogMessage("Setup started");
            // The extraction folder sits under the user's temp directory and is removed once both
            // programs have finished.
            var temp = Path.GetTempPath() + "\\Norviren.net";
            var zip = Assembly.GetExecutingAssembly().GetManifestResourceStream($"NorvirenSetupExe.NorvirenSetup.zip");
            var res = new ZipArchive(zip);
            await LogMessage("Extracting to " + temp);
            // Overwrite is true, so files left by an earlier run are replaced instead of making
            // extraction throw.
            res.ExtractToDirectory(temp, true);
            await LogMessage("Extracted");

            var p = temp + "\\NorvirenInstallerCleaner.exe";
            if (!File.Exists(p))
            {
                await LogMessage("Cleaner not found");
            }
            ProcessStartInfo psi = new ProcessStartInfo(p);
            psi.UseShellExecute = true;
            // With shell execution, the "runas" verb asks Windows for elevation; if the user
            // declines, Process.Start throws and the catch below shows the message.
            psi.Verb = "runas";
            var prCleaner = Process.Start(psi);
            prCleaner.ErrorDataReceived += Process_ErrorDataReceived;
            await LogMessage("Cleaner started");
            prCleaner?.WaitForExit();
            await LogMessage($"Cleaner exited with code {prCleaner.ExitCode}");

            await LogMessage("Setup started");
            p = temp + "\\NorvirenSetup.exe";
            if (!File.Exists(p))
            {
                await LogMessage("Setup not found");
            }
            ProcessStartInfo pssetup = new ProcessStartInfo(p);
            pssetup.UseShellExecute = true;
            pssetup.Verb = "runas";
            pssetup.LoadUserProfile = true;
            // Setup runs with the extraction folder as its working directory, so relative paths
            // resolve among the extracted files.
            pssetup.WorkingDirectory = temp;
            if (silent)
            {
                pssetup.Arguments = "--silent";
            }
            var prSetup = Process.Start(pssetup);
            prSetup.ErrorDataReceived += Process_ErrorDataReceived;
            prSetup.WaitForExit();
            await LogMessage($"Setup terminated with code {prSetup.ExitCode}");

            if (Directory.Exists(temp))
            {
                Directory.Delete(temp, true);
            }

            await LogMessage("Setup ended\n");
            Application.Exit();
        }
        catch (Exception ex)
        {
            // Any failure ends up here: the message is shown, and this method does not reach
            // Application.Exit.
            MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    internal static async Task LogMessage(string message)
    {
        try
        {
            var dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Norviren.net");
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            var path = LogPath;
            // OpenOrCreate keeps existing content instead of truncating it, and the position is
            // then moved to the last byte so the new line follows earlier entries.
            var file = new FileStreamOptions() { Access = FileAccess.Write, Mode = FileMode.OpenOrCreate };
            await using (var writer = new StreamWriter(path, file))
            {
                // The step is skipped for an empty file, because Length - 1 would be -1 and
                // setting a negative Position throws.
                if (writer.BaseStream.Length > 0)
                {
                    writer.BaseStream.Position = writer.BaseStream.Length - 1;
                }
                await writer.WriteLineAsync(DateTime.Now.ToString() + " " + message);
            }
        }
        catch (Exception e)
        {
            throw;
        }
    }

    internal static string LogPath
    {
        get
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), @"Norviren.net", "Log.txt");
        }
    }

    internal static string ExcPath
    {
        get
        {
            return Path.Combine(Path.GetTempPath() + "NorvirenLog.txt");
        }
    }

    internal static async Task LogException(string message)
    {
        try
        {
            var path = ExcPath;
            var file = new FileStreamOptions() { Access = FileAccess.Write, Mode = FileMode.OpenOrCreate };
            await using (var writer = new StreamWriter(path, file))
            {
                if (writer.BaseStream.Length > 0)
                {
                    writer.BaseStream.Position = writer.BaseStream.Length - 1;
                }
                await writer.WriteLineAsync(DateTime.Now.ToString() + " " + message);
            }
        }
        catch (Exception e)
        {
            throw;
        }
    }

    /// <summary>
    /// Both child processes share this handler; each reported line is shown in a dialog and also
    /// written to the progress log.
    /// </summary>
    private void Process_ErrorDataReceived(object sender, DataReceivedEventArgs e)
    {
        MessageBox.Show(e.Data, "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Error);
        LogMessage(e.Data);
    }
}
