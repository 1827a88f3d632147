// Stands in for the scripting runtime's language titles: a language is titled by its identity.
namespace Rhino.Runtime.Code.Languages
{
  public static class LanguageTitles
  {
    public static string GetTitle(this ILanguage language) => language.Id.GetTitle();

    public static string GetDetailedTitle(this ILanguage language) => language.Id.GetDetailedTitle();
  }
}
