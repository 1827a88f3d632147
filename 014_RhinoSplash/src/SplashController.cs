using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Linq;

namespace RhinoSplash
{
  /// <summary>
  /// What the splash shows: news, tips, a special logo, templates and recent files, and the
  /// update and getting-started notices. Feeds come from the web; offline they are empty.
  /// </summary>
  public class SplashData
  {
    const string NEWS_URL = "https://www.vendorsite.example/news/rss";
    const string TIPS_URL = "https://www.vendorsite.example/tips/rss";
    const string LOGO_URL = "https://www.vendorsite.example/splash/logo.png";
    const int WEB_TIMEOUT_MS = 5000;

    // For an update or the getting-started guide offered by the web; offline, nothing raises them.
    public event Action UpdateIsAvailable;
    public event Action GettingStartedIsAvailable;

    public string[] RecentFiles { get; set; } = new string[0];

    public string TemplateFolder { get; set; }

    /// <summary>
    /// The .3dm files of the template folder, by name; none when there is no folder.
    /// </summary>
    public string[] TemplateFiles => Directory.Exists(TemplateFolder) ? Directory.GetFiles(TemplateFolder, "*.3dm").OrderBy(f => f).ToArray() : new string[0];

    public Task<IList<RssItem>> GetNewsItemsAsync() => Task.Run(() => ReadFeed(NEWS_URL));

    public Task<IList<RssItem>> GetTipsItemsAsync() => Task.Run(() => ReadFeed(TIPS_URL));

    /// <summary>
    /// The logo of a special occasion, when the web offers one; null offline.
    /// </summary>
    public System.Drawing.Image GetSpecialLogoBitmapFromWeb()
    {
      try
      {
        using (var response = Request(LOGO_URL).GetResponse())
        using (var stream = response.GetResponseStream())
        using (var image = System.Drawing.Image.FromStream(stream))
          return new System.Drawing.Bitmap(image);
      }
      catch (Exception)
      {
        return null;
      }
    }

    /// <summary>
    /// Items of an RSS feed (title and link of each item); empty when the feed cannot be read.
    /// </summary>
    static IList<RssItem> ReadFeed(string url)
    {
      try
      {
        using (var response = Request(url).GetResponse())
        using (var stream = response.GetResponseStream())
          return ParseFeed(XDocument.Load(stream));
      }
      catch (Exception)
      {
        return new List<RssItem>();
      }
    }

    internal static IList<RssItem> ParseFeed(XDocument feed)
    {
      return feed.Descendants("item").Select(item => new RssItem { Title = (string)item.Element("title"), Link = (string)item.Element("link") }).ToList();
    }

    static WebRequest Request(string url)
    {
      var request = WebRequest.Create(url);
      request.Timeout = WEB_TIMEOUT_MS;
      return request;
    }
  }

  /// <summary>
  /// What the splash asks the host to do. Commands are queued for the host's command line.
  /// </summary>
  public class SplashCommands
  {
    /// <summary>
    /// Raised when a command has been queued for the host.
    /// </summary>
    public event Action RhinoCommandEnqueued;

    /// <summary>
    /// Commands queued for the host, in order.
    /// </summary>
    public Queue<string> Enqueued { get; } = new Queue<string>();

    void Enqueue(string command)
    {
      Enqueued.Enqueue(command);
      RhinoCommandEnqueued?.Invoke();
    }

    public void OpenTemplateFile(string path) => Enqueue("_-New \"" + path + "\"");

    public void OpenRecentFile(string path) => Enqueue("_-Open \"" + path + "\"");

    public void ShowOpenDialog() => Enqueue("_Open");

    public void InstallUpdatesAndRestart() => Enqueue("_InstallUpdates");

    /// <summary>
    /// Closes the splash once the host has finished loading.
    /// </summary>
    public void ScheduleCloseSplash()
    {
      SplashController.CloseWhenLoaded = true;
    }
  }

  /// <summary>
  /// The host's handle on the splash: it shows the view on a thread of its own, tells it of the
  /// host's progress and closes it.
  /// </summary>
  public static class SplashController
  {
    static Splash g_view;
    static Thread g_thread;
    static string[] g_command_line = new string[0];

    public static SplashData Data { get; set; }

    public static SplashCommands Commands { get; set; }

    public static bool RhinoIsInitialized { get; private set; }

    public static bool ChildDialogVisible { get; set; }

    internal static bool CloseWhenLoaded { get; set; }

    /// <summary>
    /// The splash may fade away once the host is initialized and no dialog of its own is up.
    /// </summary>
    public static bool IsOkToHideView => RhinoIsInitialized && !ChildDialogVisible;

    public static bool RecentFileExists => Data?.RecentFiles?.Any(File.Exists) ?? false;

    internal static Splash View => g_view;

    /// <summary>
    /// A .3dm file named on the host's command line is opened at start.
    /// </summary>
    public static bool IsFileOnCommandLine() => GetFileOnCommandLine() != null;

    public static string GetFileOnCommandLine() => g_command_line.FirstOrDefault(a => a.EndsWith(".3dm", StringComparison.OrdinalIgnoreCase));

    /// <summary>
    /// Shows the splash on its own UI thread and returns once it is up.
    /// </summary>
    public static void ShowView(string[] commandLine, bool asHelp = false)
    {
      g_command_line = commandLine ?? new string[0];
      Data = Data ?? new SplashData();
      Commands = Commands ?? new SplashCommands();
      RhinoIsInitialized = false;
      CloseWhenLoaded = false;
      var shown = new ManualResetEventSlim();
      g_thread = new Thread(() =>
      {
        g_view = new Splash { ShowingAsHelp = asHelp };
        g_view.InitializeView();
        g_view.Shown += (sender, e) => shown.Set();
        g_view.FormClosed += (sender, e) => shown.Set();
        Application.Run(g_view);
      });
      g_thread.SetApartmentState(ApartmentState.STA);
      g_thread.IsBackground = true;
      g_thread.Start();
      shown.Wait();
    }

    public static void SetStatusText(string text) => g_view?.SetStatusText(text);

    /// <summary>
    /// The host has finished loading: the splash drops its progress display and fades away.
    /// </summary>
    public static void RhinoLoadComplete()
    {
      RhinoIsInitialized = true;
      g_view?.RhinoLoadComplete();
      if (CloseWhenLoaded)
        DestroyView();
    }

    /// <summary>
    /// A command was queued: the splash's main body stops taking clicks.
    /// </summary>
    public static void DisableSplash() => g_view?.DisableMainBodyPanel();

    /// <summary>
    /// Closes the faded splash, or hides the help view, which can be shown again.
    /// </summary>
    public static void HideView()
    {
      var view = g_view;
      if (view == null || view.IsDisposed)
        return;
      if (view.ShowingAsHelp)
        view.BeginInvoke(new MethodInvoker(view.Hide));
      else
        DestroyView();
    }

    /// <summary>
    /// Closes the splash and ends its thread.
    /// </summary>
    public static void DestroyView()
    {
      var view = g_view;
      g_view = null;
      if (view == null || view.IsDisposed)
        return;
      view.FormIsClosing = true;
      if (view.InvokeRequired)
        view.BeginInvoke(new MethodInvoker(view.Close));
      else
        view.Close();
    }

    /// <summary>
    /// Waits until the splash thread has ended; false on time-out.
    /// </summary>
    public static bool WaitForClose(int milliseconds) => g_thread?.Join(milliseconds) ?? true;
  }
}
