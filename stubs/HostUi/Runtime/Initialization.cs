// Stands in for the host SDK's Rhino.UI runtime set-up, styles and platform service slots, as the Windows layer calls them.
namespace Rhino.UI.Runtime
{
  public static class Initialization
  {
    public static bool Initialized { get; private set; }

    public static void Initialize()
    {
      Initialized = true;
    }
  }

  public static class EtoStyles
  {
    /// <summary>The platform the host's Eto styles were applied to.</summary>
    public static Eto.Platform StyledPlatform { get; private set; }

    public static void Apply(Eto.Platform platform)
    {
      StyledPlatform = platform;
    }
  }

  /// <summary>The services a UI platform offers the host SDK.</summary>
  public interface IPlatformService
  {
  }

  public interface IPlatformServiceExtension
  {
  }

  public static class PlatformServiceProvider
  {
    public static IPlatformService Service { get; set; }
  }

  public static class PlatformServiceProviderExtension
  {
    public static IPlatformServiceExtension Service { get; set; }
  }
}
