// Stands in for the crash-reporting client's message parts.
using System.Collections;
using System.Collections.Generic;

namespace Mindscape.Raygun4Net.Messages
{
  public class RaygunMessageDetails
  {
    public string MachineName { get; set; }
    public string Version { get; set; }
    public string Client { get; set; }
    public string Environment { get; set; }
    public RaygunErrorMessage Error { get; set; }
    public RaygunIdentifierMessage User { get; set; }
    public IList<string> Tags { get; set; }
    public IDictionary UserCustomData { get; set; }
  }

  /// <summary>
  /// Holds no stack trace or inner error, unlike Raygun4Net's error message.
  /// </summary>
  public class RaygunErrorMessage
  {
    public string Message { get; set; }
    public string ClassName { get; set; }
  }

  public class RaygunIdentifierMessage
  {
    public RaygunIdentifierMessage(string user)
    {
      Identifier = user;
    }

    public string Identifier { get; set; }
  }
}
