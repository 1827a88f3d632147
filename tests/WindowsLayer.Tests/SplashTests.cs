/*
 * Exercises the splash window: showing it through SplashController, switching its tabs and closing
 * it on load complete. It also checks two private helpers called by reflection, LoadDpiAwareImage
 * and SetInitialPosition. OnView runs each read through Invoke on the view's own thread, because
 * the splash is not driven from the test's thread.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using RhinoSplash;
using Xunit;

namespace WindowsLayer.Tests
{
  public class SplashTests
  {
    static T OnView<T>(Func<Splash, T> read) => (T)SplashController.View.Invoke(new Func<T>(() => read(SplashController.View)));

    static Control Find(Splash splash, string name) => splash.Controls.Find(name, true)[0];

    [Fact]
    public void ShowsSwitchesTabsAndFadesAwayOnLoadComplete()
    {
      // The usage-statistics question was answered before; the pointer is off the splash.
      using (var key = Registry.CurrentUser.CreateSubKey(@"Software\TelteRa\RhinoSplash"))
        key.SetValue("UsageStatsDialogShown", 1, RegistryValueKind.DWord);
      Cursor.Position = new Point(0, 0);

      SplashController.ShowView(new string[0]);
      Assert.True(OnView(s => s.Visible));
      Assert.True(OnView(s => Find(s, "m_TemplatePanel").Visible));

      // Actions are wrapped as functions returning 0 so they can go through the same Invoke
      // helper.
      OnView(s => { s.SetActiveTab(Tabs.License); return 0; });
      Assert.False(OnView(s => Find(s, "m_TemplatePanel").Visible));
      Assert.True(OnView(s => Find(s, "m_LicensePanel").Visible));
      // No licence client is here: the licence is still being retrieved.
      Assert.Contains("Retrieving license from License Manager...", OnView(s => Find(s, "m_txtLicenseInfo").Text));
      Assert.Equal("Retrieving license", OnView(s => ((LicensePanel)Find(s, "m_LicensePanel")).Title));

      OnView(s => { s.SetActiveTab(Tabs.Recent); return 0; });
      // The recent tab's thumbnail view must be visible and already constructed.
      Assert.True(OnView(s => Find(s, "m_ThumbnailView").Visible && ((ThumbnailView)Find(s, "m_ThumbnailView")).Constructed));

      SplashController.RhinoLoadComplete();
      // Load complete starts the close, and the wait allows up to 60000 ms for it.
      Assert.True(SplashController.WaitForClose(60000));
    }

    /// <summary>
    /// Calls the private static loader by name, so renaming it or changing its parameters breaks
    /// these tests.
    /// </summary>
    static Image LoadDpiAwareImage(string name) => (Image)typeof(Splash).GetMethod("LoadDpiAwareImage", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { name });

    // At 96 DPI (scale 100) the @100 image is the smallest size not below the scale; names match
    // by prefix, ignoring case; a key without a size counts as 100.
    [Theory]
    [InlineData("RhinoWipLogo", 200)]
    [InlineData("rhinowip", 200)]
    [InlineData("Rhino_Title", 300)]
    [InlineData("NoSuchLogo", 0)]
    public void LoadDpiAwareImagePicksTheSmallestSizeAboveTheScale(string name, int width)
    {
      // The expected widths hold only at scale 100; any other scale fails this check first.
      Assert.Equal(100, RhinoWindows.Forms.Dpi.DpiScale());
      // A missing image gives null, which is counted as width 0.
      Assert.Equal(width, LoadDpiAwareImage(name)?.Width ?? 0);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void SetInitialPositionCentresOnTheMainWindowsScreen(bool mainWindowOpen)
    {
      using (var main = new Form { StartPosition = FormStartPosition.Manual, Bounds = new Rectangle(10, 20, 300, 200), ShowInTaskbar = false })
      using (var splash = new Splash())
      {
        if (mainWindowOpen)
          main.Show();
        // Without a visible main window the splash uses CenterScreen. With one, it is placed
        // manually at the centre of that window's screen working area: for example, a 1920x1040
        // area at (0, 0) and a 600x400 splash give (660, 320).
        typeof(Splash).GetMethod("SetInitialPosition", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(splash, null);
        if (!mainWindowOpen)
        {
          Assert.Equal(FormStartPosition.CenterScreen, splash.StartPosition);
          return;
        }
        var area = Screen.GetWorkingArea(main.Bounds);
        Assert.Equal(FormStartPosition.Manual, splash.StartPosition);
        Assert.Equal(new Point(area.X + (area.Width - splash.Width) / 2, area.Y + (area.Height - splash.Height) / 2), splash.Location);
      }
    }
  }
}
