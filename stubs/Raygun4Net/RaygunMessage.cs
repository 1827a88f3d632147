// Stands in for the crash-reporting client's message and its builder.
using System;
using Mindscape.Raygun4Net.Messages;

namespace Mindscape.Raygun4Net
{
  public class RaygunMessage
  {
    public DateTime OccurredOn { get; set; } = DateTime.UtcNow;

    public RaygunMessageDetails Details { get; set; } = new RaygunMessageDetails();

    public override string ToString()
    {
      return $"{OccurredOn:o} {Details.MachineName} {Details.Version} {Details.Error?.ClassName}: {Details.Error?.Message}";
    }
  }

  public class RaygunMessageBuilder
  {
    readonly RaygunMessage m_message = new RaygunMessage();

    public static RaygunMessageBuilder New => new RaygunMessageBuilder();

    public RaygunMessageBuilder SetClientDetails()
    {
      m_message.Details.Client = typeof(RaygunClient).Assembly.GetName().Name;
      return this;
    }

    public RaygunMessageBuilder SetEnvironmentDetails()
    {
      // Records only the OS version, unlike Raygun4Net's fuller environment record.
      m_message.Details.Environment = Environment.OSVersion.ToString();
      return this;
    }

    public RaygunMessageBuilder SetUser(RaygunIdentifierMessage user)
    {
      m_message.Details.User = user;
      return this;
    }

    public RaygunMessageBuilder SetVersion(string version)
    {
      m_message.Details.Version = version;
      return this;
    }

    public RaygunMessageBuilder SetMachineName(string machineName)
    {
      m_message.Details.MachineName = machineName;
      return this;
    }

    public RaygunMessageBuilder SetExceptionDetails(Exception exception)
    {
      // Records no stack trace, unlike Raygun4Net.
      m_message.Details.Error = new RaygunErrorMessage { Message = exception.Message, ClassName = exception.GetType().FullName };
      return this;
    }

    public RaygunMessage Build()
    {
      return m_message;
    }
  }
}
