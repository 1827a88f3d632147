using System;
using Rhino.Runtime;

static class Analytics
{
  /// <summary>
  /// Reports the event only before the cut-off date.
  /// </summary>
  public static void Send(string Category, string Action, DateTime cutoffDate)
  {
    if (cutoffDate <= DateTime.Now)
      return;
    var analytics = new Rhino.Runtime.Analytics("YOUR-ANALYTICS-TRACKING-ID", "Rhino", HostUtils.RunningOnWindows ? "Windows" : "Mac", "WIP", Rhino.RhinoApp.Version.ToString());
    analytics.Send(Category, Action, null, 1);
  }
}
