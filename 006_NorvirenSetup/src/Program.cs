/// <summary>
/// Builds the setup form and either shows it, or runs setup with no window when the first argument
/// is exactly "--silent". Startup exceptions go to the exception log, and a completion dialog is
/// shown at the end.
/// </summary>
class Program
{
    [STAThread]
    static void Main(string[] args)
    {
        try
        {
            NorvirenSetup.frmMain frmMain = new NorvirenSetup.frmMain();
            frmMain.TopMost = true;
            if (args.Length > 0 && args[0] == "--silent")
            {
                // The message loop runs until setup has ended, so completion is shown only then.
                frmMain.Init(true).ContinueWith(t => Application.Exit());
                // Running without a form never shows frmMain, so its Shown handler cannot start a
                // second setup.
                Application.Run();
            }
            else
            {
                Application.Run(frmMain);
            }
        }
        catch (Exception e)
        {
            try
            {
                NorvirenSetup.frmMain.LogException(e.Message);
            }
            catch
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.ServiceNotification);
            }
        }
        finally
        {
            MessageBox.Show("Installation complete", " ", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.ServiceNotification);
        }
    }
}
