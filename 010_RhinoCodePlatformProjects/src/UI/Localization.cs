/*
 * Localization hooks: LocalizeString forwards to the replaceable Localizer delegate, which by
 * default returns the English text; a null Localizer gives null.
 */
namespace RhinoCodePlatform.Projects.UI;

// ReSharper disable once CheckNamespace

public static class LOC
{
  public static string STR(string english) => english;
}

public static class Localization
{
  public static LocalizeString Localizer = delegate (string english, int _)
  {
    return english;
  };

  public static string LocalizeString(string english, int contextId)
  {
    return Localizer?.Invoke(english, contextId);
  }
}
