/*
 * Shows a borderless splash window while the host application starts, or as a help window when
 * ShowingAsHelp is set. The form fades in on a timer, keeps itself stacked just above the main
 * window through SetWindowPos calls and a WndProc hook, and fades out or hides once
 * SplashController reports the host initialized and the form loses the cursor or focus. A tab
 * strip switches between the template, recent-file and license panels. A license text box shows
 * the version, license type and a partly masked serial. Public methods may be called off the UI
 * thread, so they marshal with Invoke and check FormIsClosing before touching controls.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Rhino;
using Rhino.ApplicationSettings;
using Rhino.Runtime;
using Rhino.UI;
using RhinoWindows.Forms;
using ProcessStartInfo = System.Diagnostics.ProcessStartInfo;
using Dpi = RhinoWindows.Forms.Dpi;
using RhinoWindows.WindowsLocalization;

namespace RhinoSplash
{
  sealed partial class Splash : Form
  {
    /// <summary>
    /// The autohide timer polls every 2000 ms until SplashController.RhinoIsInitialized is true.
    /// AutohideTimerTick then shortens the interval to 200 ms.
    /// </summary>
    const int AUTOHIDE_TIMER_INTERVAL = 2000;
    const int AUTOHIDE_TIMER_INTERVAL_AFTER_INITINSTANCE = 200;
    /// <summary>
    /// Each fade tick changes opacity by interval/duration. Fade-in takes 300/50 = 6 ticks of about
    /// 0.167 each, and fade-out takes 500/50 = 10 ticks of 0.1 each.
    /// </summary>
    const int FADE_TIMER_INTERVAL = 50;
    const double FADEOUT_DURATION = 500.0;
    const double FADEIN_DURATION = 300.0;

    /// <summary>
    /// Owned by components, so Dispose releases it. Its Tick handler and interval are attached in
    /// Splash_Load, and m_fading_in decides which direction each tick moves.
    /// </summary>
    readonly Timer m_fade_timer;

    /// <summary>
    /// When true, callbacks already queued through Invoke return without touching controls.
    /// </summary>
    internal bool FormIsClosing;

    /// <summary>
    /// Created only when the form is not shown as help, so it can be null. Callers test it with a
    /// null check or ?. first.
    /// </summary>
    Timer m_autohide_timer;

    /// <summary>
    /// InitializeComponent must run before m_fade_timer is created, because it creates the
    /// components container the timer joins. The close button takes the size of its DPI-scaled icon
    /// and sits flush in the top-right corner.
    /// </summary>
    public Splash()
    {
      FormUtilities.Initialize(this);
      InitializeComponent();

      m_fade_timer = new Timer(components);

      var assembly = GetType().Assembly;
      int btnsize = Dpi.ScaleInt(20);
      ImgBtnClose = DrawingUtilities.LoadBitmapWithScaleDown("RhinoSplash.Resources.splash_close.ico", btnsize, assembly);
      ImgBtnCloseHot = DrawingUtilities.LoadBitmapWithScaleDown("RhinoSplash.Resources.splash_close_mouseover.ico", btnsize, assembly);

      m_btnClose.BackgroundImage = ImgBtnClose;
      m_btnClose.Size = new Size(ImgBtnClose.Height, ImgBtnClose.Width);
      m_btnClose.Top = 0;
      m_btnClose.Left = Width - m_btnClose.Width;

      // A click in the license box sets m_stop_masking, so the serial stays unmasked after the
      // mouse leaves.
      m_txtLicenseInfo.MouseDown += M_txtLicenseInfo_MouseDown;
      
      // Runs before the form has a handle. RefreshLicenseDetailsPane reports its own exceptions
      // instead of throwing.
      RefreshLicenseDetailsPane();
    }

    Bitmap ImgBtnClose { get; }

    Bitmap ImgBtnCloseHot { get; }

    static Color DimTextColor => Color.DarkGray;

    public bool ShowingAsHelp { get; set; }

    /// <summary>
    /// Gates the z-order rewrite in WndProc. TurnOnWndProc and RhinoLoadComplete set it, and
    /// nothing here clears it.
    /// </summary>
    bool UseCustomWndProc { get; set; }

    [DllImport("user32.dll")]
    static extern IntPtr LoadCursor(IntPtr hInstance, int lpCursorName);
    /// <summary>
    /// A system cursor loaded once by numeric id and reused on every logo_image_MouseMove.
    /// </summary>
    readonly IntPtr m_hand_cursor = LoadCursor(IntPtr.Zero, 32649);

    /// <summary>
    /// Holds the window handle only between OnHandleCreated and OnHandleDestroyed. Code that may
    /// run off the UI thread tests it instead of reading Handle; zero means no window.
    /// </summary>
    IntPtr m_safe_handle = IntPtr.Zero;
    protected override void OnHandleCreated(EventArgs e)
    {
      base.OnHandleCreated(e);
      m_safe_handle = Handle;
    }

    protected override void OnHandleDestroyed(EventArgs e)
    {
      m_safe_handle = IntPtr.Zero;
      base.OnHandleDestroyed(e);
    }

    /// <summary>
    /// Stops both timers first so no tick runs against a closing form.
    /// </summary>
    protected override void OnClosing(CancelEventArgs e)
    {
      if (m_autohide_timer != null)
        m_autohide_timer.Stop();
      if (m_fade_timer != null)
        m_fade_timer.Stop();

      base.OnClosing(e);
    }

    /// <summary>
    /// When enabled, it rewrites each WM_WINDOWPOSCHANGING that changes z-order (no SWP_NOZORDER
    /// flag) so the splash is inserted after the window GetWindow returns for the main frame. This
    /// keeps the splash tied to the main window. It is skipped for the help view or while TopMost,
    /// and the edited struct is written back to LParam before base handling.
    /// </summary>
    protected override void WndProc(ref Message m)
    {
      if (UseCustomWndProc && m_safe_handle != IntPtr.Zero)
      {
        if (m.Msg == (int)WinMsg.WM_WINDOWPOSCHANGING && !ShowingAsHelp && !TopMost)
        {
          var mainFrameHandle = RhinoApp.MainWindowHandle();
          if (mainFrameHandle != IntPtr.Zero)
          {
            var windowpos = (WINDOWPOS)Marshal.PtrToStructure(m.LParam, typeof(WINDOWPOS));
            if ((windowpos.flags & (int)WindowPos.SWP_NOZORDER) == 0)
            {
              var hwnd_prev = UnsafeNativeMethods.GetWindow(mainFrameHandle, 3);
              // If the splash already is that window, the position request passes through
              // unchanged.
              if (hwnd_prev != m_safe_handle)
              {
                windowpos.hwndInsertAfter = hwnd_prev;
                Marshal.StructureToPtr(windowpos, m.LParam, true);
              }
            }
          }
        }
      }
      base.WndProc(ref m);
    }

    /// <summary>
    /// Runs on every fade and autohide tick and does nothing until the host is initialized and a
    /// handle exists. A disabled main window hides the splash. A topmost splash is dropped to
    /// not-topmost and the main frame is stacked after it, unless a child dialog is showing. The
    /// splash is then restacked next to the main frame.
    /// </summary>
    void PushOnTopOfMainFrame()
    {
      if (ShowingAsHelp || !SplashController.RhinoIsInitialized || m_safe_handle == IntPtr.Zero)
        return;

      var mainFrameHandle = RhinoApp.MainWindowHandle();
      if (mainFrameHandle == IntPtr.Zero)
      {
        return;
      }
      if (!UnsafeNativeMethods.IsWindowEnabled(mainFrameHandle))
      {
        SplashController.HideView();
        return;
      }
      int flags = (int)(WindowPos.SWP_NOSIZE | WindowPos.SWP_NOMOVE | WindowPos.SWP_NOREDRAW | WindowPos.SWP_NOACTIVATE);
      if (TopMost)
      {
        if (SplashController.ChildDialogVisible)
          return;

        // The TopMost property is written only on the UI thread. The native HWND_NOTOPMOST call
        // that follows applies the change from any thread.
        if (!InvokeRequired)
          TopMost = false;

        UnsafeNativeMethods.SetWindowPos(m_safe_handle, new IntPtr((int)WindowPosInt.HWND_NOTOPMOST), 0, 0, 0, 0, (uint)flags);
        UnsafeNativeMethods.SetWindowPos(mainFrameHandle, m_safe_handle, 0, 0, 0, 0, (uint)flags);
      }
      var hwnd_prev = UnsafeNativeMethods.GetWindow(mainFrameHandle, 3);
      if (hwnd_prev != m_safe_handle)
      {
        // A visible child dialog is captured before the splash moves, so it can be restacked right
        // after the splash and stay with it.
        var aboutDialogHwnd=IntPtr.Zero;
        if(SplashController.ChildDialogVisible)
        {
          aboutDialogHwnd=UnsafeNativeMethods.GetWindow(m_safe_handle, 3);
        }
        UnsafeNativeMethods.SetWindowPos(m_safe_handle, hwnd_prev, 0, 0, 0, 0, (uint)flags);
        if(aboutDialogHwnd!=IntPtr.Zero)
        {
          UnsafeNativeMethods.SetWindowPos(aboutDialogHwnd, m_safe_handle, 0, 0, 0, 0, (uint)flags);
        }
      }

      // The WndProc hook is switched on through the UI thread, after RhinoApp.Wait, unless the
      // form is closing.
      RhinoApp.InvokeOnUiThread(new Action(TurnOnWndProc));
    }

    void TurnOnWndProc()
    {
      if (FormIsClosing)
        return;

      RhinoApp.Wait();
      UseCustomWndProc = true;
    }

    void m_btnClose_MouseEnter(object sender, EventArgs e)
    {
      m_btnClose.BackgroundImage = ImgBtnCloseHot;
    }

    void m_btnClose_MouseLeave(object sender, EventArgs e)
    {
      m_btnClose.BackgroundImage = ImgBtnClose;
    }

    public void SetActiveTab(Tabs activeTab)
    {
      m_TabPanel.ActiveTab = activeTab;
    }
    
    /// <summary>
    /// Scans resource keys of the form name@size; a key without "@" counts as size 100. Among keys
    /// whose name part starts with the requested name (case-insensitive), it picks the smallest
    /// size at least the DPI scale. For example, keys Logo@100, Logo@150 and Logo@200 with a scale
    /// of 125 select Logo@150. It returns null when no size qualifies.
    /// </summary>
    static Image LoadDpiAwareImage(string name)
    {
      var scale = Dpi.DpiScale();
      var manager = new System.Resources.ResourceManager("RhinoSplash.Properties.Resources", typeof(Splash).Assembly);
      var set = manager.GetResourceSet(System.Globalization.CultureInfo.CurrentUICulture, true, true);
      string result_key = null;
      int result_value = 0;
      string lower_name = name.ToLowerInvariant();
      foreach (System.Collections.DictionaryEntry entry in set)
      {
        var key = (string)entry.Key;
        string image_name = "";
        int size = 100;
        var parts = key.Split('@');
        if (parts.Length >= 1)
          image_name = parts[0];
        // A suffix that fails to parse leaves size at 0, not the 100 default.
        if (parts.Length >= 2)
          int.TryParse(parts[1], out size);
        if (image_name.ToLowerInvariant().StartsWith(lower_name) && size >= scale)
        {
          // A result_value of 0 means no key has been chosen yet.
          if (size < result_value || result_value == 0)
          {
            result_value = size;
            result_key = key;
          }
        }
      }
      if (result_key != null)
        return (Image)Properties.Resources.ResourceManager.GetObject(result_key);
      return null;
    }

    /// <summary>
    /// Positions the form, starts the asynchronous news and tips feeds, applies fonts and picks the
    /// logo. It then wires controller events, chooses between the opening-file view and the normal
    /// body, sets up the timers and selects the first tab.
    /// </summary>
    void Splash_Load(object sender, EventArgs e)
    {
      SetInitialPosition();

      var newsItemsAsync = SplashController.Data.GetNewsItemsAsync();
      m_RssNews.SetRssData(newsItemsAsync);
      var tipsItemsAsync = SplashController.Data.GetTipsItemsAsync();
      m_RssTips.SetRssData(tipsItemsAsync);

      labelNews.Font = Fonts.BoldHeadingFont;
      labelTips.Font = Fonts.BoldHeadingFont;
      label_copyright.Font = Fonts.SmallFont;
      labelRhinoIsStarting.Font = Fonts.NormalFont;
      label5.Font = Fonts.NormalFont;
      m_txtLicenseInfo.Font = Fonts.SmallFont;

      // A special logo from the web replaces the work-in-progress logo. If both are null, the
      // designer logo stays.
      Image image = null;
      if (!Constants.RUNNING_RHINO_SDK)
        image = LoadDpiAwareImage("RhinoWipLogo");

      var specialLogo = SplashController.Data.GetSpecialLogoBitmapFromWeb();
      if (specialLogo != null)
      {
        image = specialLogo;
      }


      if (image != null)
      {
        logo_image.Image = image;
      }

      // Internationalized controls
      this.LocalizeForm();
      label_copyright.Text = label_copyright.Text.Replace("[YEAR]", 2025.ToString());

      SplashController.Data.UpdateIsAvailable += ShowUpdateAvailableUserInterface;
      SplashController.Data.GettingStartedIsAvailable += ShowGettingStartedUserInterface;
      SplashController.Commands.RhinoCommandEnqueued += SplashController.DisableSplash;

      // With a file on the command line, the splash shows that file in the wait panel, disables
      // the body and schedules its own close.
      if (!ShowingAsHelp && SplashController.IsFileOnCommandLine())
      {
        SetFileToOpen(SplashController.GetFileOnCommandLine());
        DisableMainBodyPanel();
        SplashController.Commands.ScheduleCloseSplash();
      }
      else
      {
        EnableMainBodyPanel();
      }

      if (!ShowingAsHelp)
      {
        // Only a non-help splash gets an autohide timer, so the help view stays until it is
        // closed.
        m_autohide_timer = new Timer(components) { Interval = AUTOHIDE_TIMER_INTERVAL };
        m_autohide_timer.Tick += AutohideTimerTick;
      }

      m_fade_timer.Tick += FadeTimerTick;
      m_fade_timer.Interval = FADE_TIMER_INTERVAL;

      progressBar2.Visible = !ShowingAsHelp;
      labelRhinoIsStarting.Visible = !ShowingAsHelp;

      m_TabPanel.TabActivated += TabActivated;
      m_TabPanel.TabDeactivated += TabDeactivated;

      // Stretches the body panel down to the bottom edge of the form.
      MainBodyPanel.Height = (Height - MainBodyPanel.Top);

      m_TemplatePanel.TemplateList.LinkClicked += TemplateList_LinkClicked;

      // Evaluation installs and licenses expiring within 21 days open on the License tab.
      // Otherwise the Recent tab opens when a recent file exists, and the New tab when none does.
      if (RhinoApp.InstallationType == Installation.Evaluation ||
          RhinoApp.InstallationType == Installation.EvaluationTimed ||
          (RhinoApp.LicenseExpires && RhinoApp.DaysUntilExpiration < 22))
        SetActiveTab(Tabs.License);
      else
        SetActiveTab(SplashController.RecentFileExists ? Tabs.Recent : Tabs.New);
    }

    /// <summary>
    /// Centers the form in the working area of the screen holding the saved main window bounds. For
    /// example, a 1920-wide area starting at x=1920 with an 800-wide form gives X = 1920 + 560 =
    /// 2480. Without saved bounds, Windows centers it on screen.
    /// </summary>
    void SetInitialPosition()
    {
      if (AppearanceSettings.InitialMainWindowPosition(out Rectangle windowBounds))
      {
        Rectangle screenBounds = Screen.GetWorkingArea(windowBounds);
        StartPosition = FormStartPosition.Manual;
        var newPoint = new Point(
          screenBounds.Location.X + (screenBounds.Width - Width) / 2,
          screenBounds.Location.Y + (screenBounds.Height - Height) / 2);
        Location = newPoint;
      }
      else
      {
        StartPosition = FormStartPosition.CenterScreen;
      }
    }

    /// <summary>
    /// True during fade-in. Splash_Shown sets it and BeginFade clears it.
    /// </summary>
    bool m_fading_in;

    /// <summary>
    /// During fade-out, a cursor over the form holds opacity at 0.99, which pauses the fade; a
    /// visible child dialog holds it at 0.99 in both directions. Reaching 0 stops the timer and
    /// hides the view. Reaching 1 stops the timer and shows the usage-statistics dialog if it has
    /// not been shown.
    /// </summary>
    void FadeTimerTick(object sender, EventArgs e)
    {
      PushOnTopOfMainFrame();

      if (!m_fading_in)
      {
        if (TopMost)
        {
          if (SplashController.RhinoIsInitialized)
            TopMost = false;
        }
        Point pt = Cursor.Position;
        if (DesktopBounds.Contains(pt))
        {
          Opacity = 0.99;
          return;
        }
      }

      if (SplashController.ChildDialogVisible)
      {
        Opacity = 0.99;
        return;
      }

      double v = Opacity;

      // Fade-in drops TopMost once opacity passes 0.9.
      if (m_fading_in && v > 0.9)
        TopMost = false;

      double parts = ((m_fading_in ? FADEIN_DURATION : FADEOUT_DURATION) / m_fade_timer.Interval);
      double amount = (m_fading_in ? (1.0 / parts) : (-1.0 / parts));

      v += amount;
      if (v <= 0.0) { v = 0.0; }
      if (v >= 1.0) { v = 1.0; }

      Opacity = v;

      // The thresholds, rather than exact 0 and 1, let fades end even when repeated steps of 1/6
      // carry rounding error.
      if (v < 0.0001)
      {
        m_fade_timer.Stop();
        SplashController.HideView();
        Analytics.Send("Splash", "FadedAway", Constants.analyticEndDate);
      }

      if (v > 0.9999)
      {
        m_fade_timer.Stop();
        UsageStatsEnabledDialog dialog = new UsageStatsEnabledDialog();
        if (!dialog.HasBeenShown)
        {
          dialog.ShowDialog(this);
        }
      }
    }

    /// <summary>
    /// Keeps the z-order each tick and hides the splash if the main window is disabled. After
    /// initialization it starts a fade-out unless the form is the help view or a child dialog is
    /// open. BeginFade is a no-op once opacity is already near 0.
    /// </summary>
    void AutohideTimerTick(object sender, EventArgs e)
    {
      PushOnTopOfMainFrame();
      var mainFrameHandle = RhinoApp.MainWindowHandle();
      if (mainFrameHandle == IntPtr.Zero)
      {
        return;
      }
      if (!UnsafeNativeMethods.IsWindowEnabled(mainFrameHandle))
      {
        m_autohide_timer.Stop();
        SplashController.HideView();
        return;
      }

      if (!SplashController.RhinoIsInitialized)
        return;
      m_autohide_timer.Interval = AUTOHIDE_TIMER_INTERVAL_AFTER_INITINSTANCE;

      if (ShowingAsHelp)
        return; // don't fade away.

      if (SplashController.ChildDialogVisible)
        return;

      BeginFade();
    }

    /// <summary>
    /// Starts fully transparent and fades in. Setting CancelButton makes Esc act like the close
    /// button.
    /// </summary>
    void Splash_Shown(object sender, EventArgs e)
    {
      if (!ShowingAsHelp)
        m_autohide_timer?.Start();
      Opacity = 0.0;
      m_fading_in = true;
      m_fade_timer.Start();

      CancelButton = m_btnClose;
      Focus();
    }

    /// <summary>
    /// Width and height shrink by one so the right and bottom border lines fall inside the client
    /// area.
    /// </summary>
    void Splash_Paint(object sender, PaintEventArgs e)
    {
      var r = ClientRectangle;
      r.Width -= 1;
      r.Height -= 1;
      e.Graphics.DrawRectangle(new Pen(UiColors.Border, 1), r);
    }

    /// <summary>
    /// Losing activation fades the splash out only when the controller allows hiding.
    /// </summary>
    void Splash_Deactivate(object sender, EventArgs e)
    {
      if (!ShowingAsHelp && SplashController.IsOkToHideView)
        BeginFade();
    }

    void TemplateList_LinkClicked(object sender, LinkClickedEventArgs e)
    {
      Analytics.Send("Splash", "TemplateFileClicked", Constants.analyticEndDate);
      SplashController.Commands.OpenTemplateFile(e.Url);
    }

    /// <summary>
    /// Hides the panel of the tab being left. Any other tab value, including Tabs.None, throws.
    /// </summary>
    private void TabDeactivated(object sender, TabDeactivatedEventArgs e)
    {
      if (e.tab == Tabs.New)
      {
        m_TemplatePanel.Visible = false;
        return;
      }
      if (e.tab == Tabs.Recent)
      {     
        m_ThumbnailView.Visible = false;
        return;
      }
      if (e.tab == Tabs.License)
      {
        m_LicensePanel.Visible = false;
        return;
      }
      throw new Exception("Unexpected tab: " + e.tab.ToString());
    }

    /// <summary>
    /// The recent-files view is built and filled on its first activation only; later activations
    /// just show it. Unlisted tabs are ignored here.
    /// </summary>
    private void TabActivated(object sender, TabActivatedEventArgs e)
    {
      if (e.tab == Tabs.New)
      {
        m_TemplatePanel.Visible = true;
      }
      if (e.tab == Tabs.License)
      {
        m_LicensePanel.Visible = true;
      }
      if (e.tab == Tabs.Recent)
      {
        if (!m_ThumbnailView.Constructed)
        {
          m_ThumbnailView.Construct();
          ShowRecentFileList();
        }       
        m_ThumbnailView.Visible = true;
      }  
    }

    void Splash_FormClosed(object sender, FormClosedEventArgs e)
    {
      SplashController.DestroyView();
      // Clearing the flag lets a later RefreshLicenseDetailsPane on this instance rebuild the
      // text.
      m_b_license_is_initialized = false;
    }

    /// <summary>
    /// Alt+O opens the file-open dialog.
    /// </summary>
    void Splash_KeyDown(object sender, KeyEventArgs e)
    {
      if (!e.Alt) return;

      if (e.KeyCode == Keys.O)
        SplashController.Commands.ShowOpenDialog();
    }

    /// <summary>
    /// The event may be raised off the UI thread, so the slide-in is marshalled.
    /// </summary>
    void ShowUpdateAvailableUserInterface()
    {
      if (InvokeRequired)
        Invoke(new MethodInvoker(m_panel_UpdateAvailable.SlideIn));
      else
        m_panel_UpdateAvailable.SlideIn();
    }

    void ShowGettingStartedUserInterface()
    {
      if (InvokeRequired)
        Invoke(new MethodInvoker(m_panel_GettingStarted.SlideIn));
      else
        m_panel_GettingStarted.SlideIn();
    }

    /// <summary>
    /// The wait panel appears only while the host is still starting and an opening file has been
    /// set. TabIndex 1000 moves it last in tab order.
    /// </summary>
    public void DisableMainBodyPanel()
    {
      if (FormIsClosing)
        return;

      if (InvokeRequired)
      {
        Invoke(new Action(DisableMainBodyPanel));
        return;
      }

      MainBodyPanel.Enabled = false;

      if (!SplashController.RhinoIsInitialized)
      {
        if (!string.IsNullOrEmpty(m_opening_thumbnail?.Filename))
        {
          WaitPanel.Visible = true;
          WaitPanel.TabIndex = 1000; // front me for tab ordering!
        }
      }
    }

    public void EnableMainBodyPanel()
    {
      if (FormIsClosing)
        return;

      if (InvokeRequired)
      {
        Invoke(new Action(EnableMainBodyPanel));
        return;
      }
      MainBodyPanel.Enabled = true;
      WaitPanel.Visible = false;
    }

    /// <summary>
    /// Enables the WndProc hook. If the main window is disabled and no child dialog is shown, it
    /// hides the splash instead of finishing. It then hides the progress bar and status label on
    /// the UI thread.
    /// </summary>
    public void RhinoLoadComplete()
    {
      if (!ShowingAsHelp && m_safe_handle != IntPtr.Zero)
      {
        UseCustomWndProc = true;
        var mainFrameHandle = RhinoApp.MainWindowHandle();
        if (!SplashController.ChildDialogVisible && mainFrameHandle != IntPtr.Zero && !UnsafeNativeMethods.IsWindowEnabled(mainFrameHandle))
        {
          SplashController.HideView();
          return;
        }
      }

      if (InvokeRequired)
      {
        Invoke(new Action(RhinoLoadCompleteHelper));
        return;
      }

      if (FormIsClosing)
        return;

      RhinoLoadCompleteHelper();
    }

    void RhinoLoadCompleteHelper()
    {
      if (FormIsClosing)
        return;
      progressBar2.Visible = false;
      labelRhinoIsStarting.Visible = false;
    }

    /// <summary>
    /// Swaps the masked serial back to the real one while the mouse is over the box. Clearing
    /// m_mask_serial makes a rebuild during hover keep the full serial.
    /// </summary>
    private void m_txtLicenseInfo_MouseEnter(object sender, EventArgs e)
    {
      m_txtLicenseInfo.ForeColor = Color.Black;
      m_mask_serial = false;
      if (!string.IsNullOrEmpty(m_sn_masked))
      {
        m_txtLicenseInfo.Text = m_txtLicenseInfo.Text.Replace(m_sn_masked ?? "", RhinoApp.SerialNumber ?? "");
      }
    }

    /// <summary>
    /// Tells RefreshLicenseDetailsPane whether to mask the serial.
    /// </summary>
    private bool m_mask_serial = true;
    /// <summary>
    /// Set by a click in the box. After that, leaving the box no longer re-masks.
    /// </summary>
    private bool m_stop_masking;
    /// <summary>
    /// The last masked serial. It stays empty until a serial of at least 14 characters has been
    /// masked, and the hover swaps do nothing while it is empty.
    /// </summary>
    private string m_sn_masked = string.Empty;

    private void m_txtLicenseInfo_MouseLeave(object sender, EventArgs e)
    {
      m_txtLicenseInfo.ForeColor = DimTextColor;
      if (m_stop_masking)
        return;
      m_mask_serial = true;
      if (!string.IsNullOrEmpty(m_sn_masked))
      {
        // Matches the "SN: " prefix plus the full serial, so only the labelled serial is replaced.
        m_txtLicenseInfo.Text = m_txtLicenseInfo.Text.Replace("SN: " + RhinoApp.SerialNumber, "SN: " + m_sn_masked);
      }
    }

    private void M_txtLicenseInfo_MouseDown(object sender, MouseEventArgs e)
    {
      m_stop_masking = true;
    }

    void m_txtLicenseInfo_TextChanged(object sender, EventArgs e)
    {
      // The flag is cleared first; otherwise RefreshLicenseDetailsPane would return at once
      // without rebuilding.
      if (m_txtLicenseInfo.Text.StartsWith("Version 5.0") || m_txtLicenseInfo.Text.Contains("5.0"))
      {
        m_b_license_is_initialized = false;
        RefreshLicenseDetailsPane();
      }
    }

    /// <summary>
    /// Closes the form, then tells the controller to drop its view.
    /// </summary>
    void m_btnClose_Click(object sender, EventArgs e)
    {
      Analytics.Send("Splash", "CloseButtonClicked", Constants.analyticEndDate);
      this.Close();
      SplashController.DestroyView();
    }

    void m_panel_UpdateAvailable_UpdateAvailable()
    {
      SplashController.Commands.InstallUpdatesAndRestart();
    }

    private void MainBodyPanel_Paint(object sender, PaintEventArgs e)
    {
      var r = MainBodyPanel.ClientRectangle;
      r.Offset(1, 1);
      r.Width -= 2;
      r.Height -= 2;
      var c = Color.DarkGray;
      e.Graphics.DrawRectangle(new Pen(c, 1), r);
    }

    /// <summary>
    /// Data and Commands must be set first. Clicking in the update panel then installs updates and
    /// restarts.
    /// </summary>
    public void InitializeView()
    {
      if (SplashController.Data == null)
        throw new Exception("SplashController.Data must be initialized prior to initializing the View");

      if (SplashController.Commands == null)
        throw new Exception("SplashController.Commands must be initialized prior to initializing the View");

      m_panel_UpdateAvailable.UpdateAvailable += m_panel_UpdateAvailable_UpdateAvailable;
    }

    /// <summary>
    /// Does nothing once the form is invisible. Otherwise it reverses direction and continues from
    /// the current opacity.
    /// </summary>
    void BeginFade()
    {
      if (Opacity < 0.0001)
        return;

      m_fading_in = false;
      m_fade_timer.Start();
    }

    /// <summary>
    /// The form is shown without being activated.
    /// </summary>
    protected override bool ShowWithoutActivation
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// Only the marshalled path checks FormIsClosing before writing the label.
    /// </summary>
    public void SetStatusText(string text)
    {
      if (InvokeRequired)
      {
        Invoke(new Action(() =>
        {
          if (FormIsClosing)
            return;
          labelRhinoIsStarting.Text = text;
        }));
      }
      else
      {
        labelRhinoIsStarting.Text = text;
      }
    }

    /// <summary>
    /// TopMost is later cleared by FadeTimerTick and PushOnTopOfMainFrame once the host is
    /// initialized.
    /// </summary>
    public void MakeTopmost(string statusText)
    {
      if (InvokeRequired)
      {
        Invoke(new Action(() =>
        {
          if (FormIsClosing)
            return;
          TopMost = true;
          labelRhinoIsStarting.Text = statusText;
        }));
      }
      else
      {
        TopMost = true;
        labelRhinoIsStarting.Text = statusText;
      }
    }

    void ShowRecentFileList()
    {
      m_ThumbnailView.SetFiles(SplashController.Data.RecentFiles);
      m_ThumbnailView.Invalidate();
    }

    /// <summary>
    /// Off the UI thread, it re-enters itself through Invoke, unless the form is closing by then.
    /// </summary>
    public void SetFileToOpen(string filename)
    {
      if (InvokeRequired)
      {
        Invoke(new MethodInvoker(() => 
        {
          if (FormIsClosing)
            return;

          SetFileToOpen(filename);
        }));
        return;
      }
      m_opening_thumbnail.SetFile(filename);
    }

    /// <summary>
    /// RefreshLicenseDetailsPane calls this once a serial is known.
    /// </summary>
    public void InitializeLicensePane()
    {
      if (InvokeRequired)
      {
        Invoke(new Action(InitializeLicensePane));
        return;
      }

      if (FormIsClosing)
        return;


      m_LicensePanel.Init();

      Invalidate();
    }

    /// <summary>
    /// True once a non-empty serial has been written, which turns the refresh into a no-op.
    /// Splash_FormClosed and the TextChanged handler clear it.
    /// </summary>
    private bool m_b_license_is_initialized = false;

    /// <summary>
    /// Builds the license text line by line: login state on cloud nodes, then "Work In Progress"
    /// with the version and build date, then license type and serial, then user and organization.
    /// The flag is checked both before and after marshalling, because another queued call may have
    /// set it meanwhile. Exceptions are reported, not thrown.
    /// </summary>
    public void RefreshLicenseDetailsPane()
    {
      try
      {
        if (m_b_license_is_initialized)
          return;

        if (FormIsClosing)
        {
          m_b_license_is_initialized = false;
          return;
        }
        if (InvokeRequired)
        {
          Invoke(new Action(RefreshLicenseDetailsPane));
          return;
        }

        if (m_b_license_is_initialized)
          return;

        var sb = new StringBuilder();

        if (RhinoApp.IsCloudZooNode)
        {
          if (RhinoApp.UserIsLoggedIn)
            sb.Append(Localization.LocalizeString("Logged in as ", 24) + RhinoApp.LoggedInUserName);
          else
            sb.Append(Localization.LocalizeString("You are not logged in.", 25));
          sb.Append("\r\n");
        }

        var ver = RhinoApp.Version;
        sb.Append(Localization.LocalizeString("Work In Progress", 73));
        sb.Append("\r\n(");
        // A BuildDate of DateTime.MinValue marks a developer build. Otherwise the text reads
        // "(Major.Minor.Build.Revision, yyyy-MM-dd)".
        if (RhinoApp.BuildDate == DateTime.MinValue)
          sb.Append("Developer Build");
        else
        {
            sb.Append($"{ver.Major}.{ver.Minor}.{ver.Build}.{ver.Revision}").Append(", ");
            sb.Append(RhinoApp.BuildDate.ToString("yyyy-MM-dd"));
        }

        sb.Append(")");


        sb.Append("\r\n");

        if (RhinoApp.IsCloudZooNode)
        {
          // The old avatar image is disposed before it is replaced. Removing the Click handler
          // before adding it keeps exactly one handler across repeated refreshes. The text box
          // sits to the right of the avatar, or takes its place when the avatar is hidden.
          userAvatarBox.Image?.Dispose();
          userAvatarBox.Image = RhinoApp.LoggedInUserAvatar;
          userAvatarBox.Click -= UserAvatarBox_Click;
          userAvatarBox.Click += UserAvatarBox_Click;
          m_txtLicenseInfo.Location = new Point(userAvatarBox.Location.X + userAvatarBox.Width, userAvatarBox.Location.Y);
          userAvatarBox.Show();
        }
        else
        {
          m_txtLicenseInfo.Location = userAvatarBox.Location;
          userAvatarBox.Hide();
        }

        var serialNumber = RhinoApp.SerialNumber;
        // mask serial number to prevent shoulder-surfing
        if (!string.IsNullOrEmpty(serialNumber) && m_mask_serial && serialNumber.Length >= 14)
        {
          // Keeps the first 14 characters and replaces whatever follows with "****-****". For
          // example, a 24-character serial shows its first 14 characters and then "****-****". A
          // serial of exactly 14 characters has nothing after it and stays unmasked.
          var part1 = serialNumber.Substring(0, 14);
          if (!string.IsNullOrEmpty(part1))
          {
            var remaining = serialNumber.Replace(part1, "");
            if (!string.IsNullOrEmpty(remaining))
            {
              var part2 = remaining.Replace(remaining, "****-****");
              serialNumber = part1 + part2;

              m_sn_masked = serialNumber;
            }
          }
        }

        // With no serial, the flag stays false, so a later call tries again.
        if (string.IsNullOrEmpty(serialNumber))
        {
          sb.Append(RhinoApp.IsCloudZooNode ? Localization.LocalizeString("Invalid License Lease", 29) : Localization.LocalizeString("Retrieving license from License Manager...", 37));
        }
        else
        {
          // User localizable.
          sb.Append(RhinoApp.InstallationTypeString + " ");
          sb.Append("\r\n");
          if (!RhinoApp.IsCloudZooNode)
            sb.Append(Localization.LocalizeString("SN: ", 48)).Append(serialNumber);

          InitializeLicensePane();
          m_b_license_is_initialized = true;
        }

        var userName = RhinoApp.LicenseUserName;
        var orgName = RhinoApp.LicenseUserOrganization;
        var hasUserName = !string.IsNullOrEmpty(userName);
        var hasOrgName = !string.IsNullOrEmpty(orgName);

        // Joins user name and organization with ", " only when both are present.
        if (!RhinoApp.IsCloudZooNode)
        {
          sb.Append("\r\n");
          if (hasUserName)
            sb.Append(userName);
          if (hasOrgName)
          {
            if (hasUserName)
              sb.Append(", ");
            sb.Append(orgName);
          }
        }
        // Uses the same expiry rule as Splash_Load, so a license that becomes known later still
        // switches the view to the License tab.
        if (RhinoApp.InstallationType == Rhino.ApplicationSettings.Installation.Evaluation ||
            RhinoApp.InstallationType == Rhino.ApplicationSettings.Installation.EvaluationTimed ||
            (RhinoApp.LicenseExpires && RhinoApp.DaysUntilExpiration < 22))
          SetActiveTab(Tabs.License);
        m_txtLicenseInfo.Text = sb.ToString();
        m_txtLicenseInfo.Refresh();

      }
      catch (Exception ex)
      {
        HostUtils.ExceptionReport(ex);
      }
    }

    private void UserAvatarBox_Click(object sender, EventArgs e)
    {
      Process.Start(new ProcessStartInfo("https://accounts.vendorsite.example") {UseShellExecute = true});
    }

    /// <summary>
    /// Sends a caption click for a left press, which lets any control wired to this handler drag
    /// the borderless form.
    /// </summary>
    private void DragForm(object sender, MouseEventArgs e)
    {
      if (e.Button != MouseButtons.Left)
        return;
      UnsafeNativeMethods.ReleaseCapture();
      UnsafeNativeMethods.SendMessage(Handle, WinMsg.WM_NCLBUTTONDOWN, (int)HitTest.HTCAPTION, 0);
    }

    /// <summary>
    /// The cursor over the logo is the system cursor from m_hand_cursor. Releasing the mouse on the
    /// logo opens a web page through the shell.
    /// </summary>
    private void logo_image_MouseMove(object sender, MouseEventArgs e)
    {
      Cursor.Current = new Cursor(m_hand_cursor);
    }

    private void logo_image_MouseUp(object sender, MouseEventArgs e)
    {
      Process.Start(new ProcessStartInfo("http://www.vendorsite.example") {UseShellExecute = true});
    }

    /// <summary>
    /// Disposing components also releases the fade timer, the autohide timer and the tooltip.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if ((disposing && (components != null)))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }
  }
}
