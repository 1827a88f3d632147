// Stands in for the host SDK's usage statistics (Rhino.Runtime.Analytics): off unless the user turns it on; events go nowhere (no network).
using System;

namespace Rhino.Runtime
{
  public class Analytics
  {
    public Analytics(string trackingId, string appName, string platform, string channel, string version)
    {
    }

    /// <summary>The user's choice to send usage statistics; not chosen here, so off.</summary>
    public static bool UsageStatisticsEnabled { get; set; }

    /// <summary>The anonymous id statistics are sent under.</summary>
    public static Guid UserId { get; } = Guid.NewGuid();

    /// <summary>Sends nothing: there is no network here.</summary>
    public void Send(string category, string action, string label, uint value)
    {
    }
  }
}
