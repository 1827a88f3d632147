// Stands in for the scripting runtime's language status report: each registered language a spec matches writes its status to the spec's status logger.
using System.Linq;
using System.Threading.Tasks;

namespace Rhino.Runtime.Code.Languages
{
  public interface ILanguageStatusLogger
  {
    void Log(ILanguage language, string message);
  }

  public partial class LanguageSpec
  {
    public ILanguageStatusLogger StatusLogger { get; set; }

    /// <summary>Writes the status of every registered language the spec matches: ready, loading with its progress, or its error.</summary>
    public Task UpdateStatusAsync() => Task.Run(() =>
    {
      if (StatusLogger is not { } logger)
        return;

      foreach (var language in RhinoCode.Languages.WherePasses(this).OrderBy(l => l.Id.Name))
      {
        var status = language.Status;
        string message = status.IsErrored ? $"Error: {status.Error.Message}"
          : status.IsReady ? "Ready"
          : $"Loading ({status.Progress.Value:P0}) {status.Message}".TrimEnd();
        logger.Log(language, message);
      }
    });
  }
}
