// Stands in for the host SDK's Rhino.UI.Localization and LOC: the host runs in English, so each text comes back as given.
namespace Rhino.UI
{
  public static class Localization
  {
    public static string LocalizeString(string english, int contextId)
    {
      return english;
    }

    public static string LocalizeString(string english, string comment)
    {
      return english;
    }

    public static string LocalizeCommandOptionName(string english, int contextId)
    {
      return english;
    }

    public static string LocalizeCommandOptionValue(string english, int contextId)
    {
      return english;
    }
  }

  public static class LOC
  {
    public static string COMMANDNAME(string english)
    {
      return english;
    }

    public static string STR(string english)
    {
      return english;
    }
  }
}
