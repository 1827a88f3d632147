using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace RhinoSplash
{
  /// <summary>
  /// Asks once whether usage statistics may be sent; the answer sets the host's statistics switch
  /// and the dialog is not offered again.
  /// </summary>
  class UsageStatsEnabledDialog : Form
  {
    const string KEY = @"Software\TelteRa\RhinoSplash";
    const string SHOWN = "UsageStatsDialogShown";

    public UsageStatsEnabledDialog()
    {
      Text = "Usage statistics";
      FormBorderStyle = FormBorderStyle.FixedDialog;
      StartPosition = FormStartPosition.CenterParent;
      ClientSize = new System.Drawing.Size(360, 110);
      ShowInTaskbar = false;
      var label = new Label { Text = "Help improve the program by sending anonymous usage statistics?", Left = 12, Top = 12, Width = 336, Height = 40 };
      var yes = new Button { Text = "Yes", DialogResult = DialogResult.Yes, Left = 192, Top = 72 };
      var no = new Button { Text = "No", DialogResult = DialogResult.No, Left = 273, Top = 72 };
      Controls.Add(label);
      Controls.Add(yes);
      Controls.Add(no);
      AcceptButton = yes;
      CancelButton = no;
    }

    /// <summary>
    /// True once the dialog has been shown for this user.
    /// </summary>
    public bool HasBeenShown
    {
      get
      {
        using (var key = Registry.CurrentUser.OpenSubKey(KEY))
          return key?.GetValue(SHOWN) is int shown && shown != 0;
      }
    }

    protected override void OnShown(EventArgs e)
    {
      using (var key = Registry.CurrentUser.CreateSubKey(KEY))
        key.SetValue(SHOWN, 1, RegistryValueKind.DWord);
      SplashController.ChildDialogVisible = true;
      base.OnShown(e);
    }

    protected override void OnFormClosed(FormClosedEventArgs e)
    {
      SplashController.ChildDialogVisible = false;
      Rhino.Runtime.Analytics.UsageStatisticsEnabled = DialogResult == DialogResult.Yes;
      base.OnFormClosed(e);
    }
  }
}
