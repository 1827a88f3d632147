// Stands in for the crash-reporting client: it keeps the application version and user, and sends nothing (no network here).
using System;

namespace Mindscape.Raygun4Net
{
  public class RaygunClient
  {
    public RaygunClient(string apiKey)
    {
      ApiKey = apiKey;
    }

    public string ApiKey { get; }

    public string ApplicationVersion { get; set; }

    public string User { get; set; }

    /// <summary>Sends nothing: there is no network here.</summary>
    public void Send(RaygunMessage message)
    {
    }

    public void Send(Exception exception)
    {
      Send(RaygunMessageBuilder.New.SetExceptionDetails(exception).SetVersion(ApplicationVersion).Build());
    }
  }
}
