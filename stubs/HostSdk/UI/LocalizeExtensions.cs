// Stands in for the host SDK's string localization extension: the text in the host's language.
namespace Rhino.UI
{
  public static class LocalizeExtensions
  {
    public static string Localize(this string english) => LOC.STR(english);
  }
}
