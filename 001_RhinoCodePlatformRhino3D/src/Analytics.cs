/*
 * Static helpers that report a usage event through Rhino.Runtime.Analytics. Every overload
 * forwards to the five-argument Send, filling in a value of 1, null for a missing action or label,
 * and DateTime.MaxValue as a cutoff that never passes.
 */
using System;
using Rhino.Runtime;

public static class Analytics
{
  /// <summary>
  /// The cutoff is checked against local time first, so an event whose cutoff equals or precedes
  /// now is dropped before any tracker is built.
  /// </summary>
  public static void Send(string Category, string Action, string Label, uint Value, DateTime cutoffDate)
  {
    // Events are only reported before the cut-off date
    if (cutoffDate <= DateTime.Now)
      return;

    // A new tracker is created on each call, labelled Windows or Mac and WIP or Release from the
    // running host.
    Rhino.Runtime.Analytics analytics = new Rhino.Runtime.Analytics("YOUR-ANALYTICS-TRACKING-ID", "Rhino", HostUtils.RunningOnWindows ? "Windows" : "Mac", HostUtils.IsPreRelease ? "WIP" : "Release", "8.0.23164.14306");
    analytics.Send(Category, Action, Label, Value);
  }

  public static void Send(string Category, string Action, string Label, uint Value)
  {
    Analytics.Send(Category, Action, Label, Value, DateTime.MaxValue);
  }

  public static void Send(string Category, string Action, string Label, DateTime cutoffDate)
  {
    Analytics.Send(Category, Action, Label, 1, cutoffDate);
  }

  public static void Send(string Category, string Action, string Label)
  {
    Analytics.Send(Category, Action, Label, 1, DateTime.MaxValue);
  }

  public static void Send(string Category, string Action, DateTime cutoffDate)
  {
    Analytics.Send(Category, Action, null, 1, cutoffDate);
  }

  public static void Send(string Category, string Action)
  {
    Analytics.Send(Category, Action, null, 1, DateTime.MaxValue);
  }

  public static void Send(string Category, DateTime cutoffDate)
  {
    Analytics.Send(Category, null, null, 1, cutoffDate);
  }

  public static void Send(string Category)
  {
    Analytics.Send(Category, null, null, 1, DateTime.MaxValue);
  }
}
