// Stands in for the host SDK's Rhino.UI.LocalizeStringPair: a text in English and in the current language.
namespace Rhino.UI
{
  public class LocalizeStringPair
  {
    public LocalizeStringPair(string english, string local)
    {
      English = english;
      Local = local;
    }

    public string English { get; }
    public string Local { get; }
  }
}
