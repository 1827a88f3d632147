// Stands in for the scripting runtime's language progress callbacks: the begin, change and end of loading languages, and a responder that hears both loading and each language's status.
namespace Rhino.Runtime.Code.Languages
{
  public interface ILanguageLoadProgressReporter
  {
    void LoadProgressBegin();
    void LoadProgressChanged(LanguageLoadProgressReport report);
    void LoadProgressEnd();
  }

  public interface ILanguageQueryResponder
  {
    void LoadProgressChanged(LanguageLoadProgressReport report);
    void StatusChanged(ILanguage language, ProgressChangedEventArgs args);
  }

  public interface ILanguageQueryResponderAsync : ILanguageQueryResponder
  {
  }

  /// <summary>A responder that also hears when loading begins and ends.</summary>
  public abstract class ProgressStatusResponder : LanguageQueryResponder, ILanguageLoadProgressReporter
  {
    public virtual void LoadProgressBegin() { }

    public virtual void LoadProgressEnd() { }
  }
}
